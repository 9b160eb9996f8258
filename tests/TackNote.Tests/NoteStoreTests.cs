using System.Runtime.CompilerServices;
using App.Resources;
using Board;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class NoteStoreTests
{
    [Fact]
    public void AnUnreadableNotesFile_IsCopiedAside_AndTheStoreStartsEmpty()
    {
        Directory.CreateDirectory(NoteStore.Dir);
        string path = Path.Combine(NoteStore.Dir, NoteStore.File);
        // The copy-aside name is the notes file name plus a table suffix, and the trailing
        // wildcard matches whatever follows that suffix.
        string copies = NoteStore.File + StringTable.CachedString632() + "*";
        byte[] junk = "{ not a note list"u8.ToArray();
        File.WriteAllBytes(path, junk);
        // Load never touches the save timer, so a store made without its DispatcherQueue can run it.
        var store = (NoteStore)RuntimeHelpers.GetUninitializedObject(typeof(NoteStore));
        try
        {
            store.Load();

            Assert.Empty(store.Notes);
            // The bytes that would not parse must survive twice: once in exactly one copy beside
            // the file, and unchanged in the notes file itself.
            Assert.Equal(junk, File.ReadAllBytes(Assert.Single(Directory.GetFiles(NoteStore.Dir, copies))));
            Assert.Equal(junk, File.ReadAllBytes(path));
        }
        finally
        {
            File.Delete(path);
            // Every copy is removed so the next run again finds a single one.
            foreach (string copy in Directory.GetFiles(NoteStore.Dir, copies)) File.Delete(copy);
        }
    }
}
