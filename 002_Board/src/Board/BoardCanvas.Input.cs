/*
 * Input helpers: text-only drop acceptance, GUID parsing that uses Guid.Empty as its failure
 * value, and pointer-event suppression.
 */
#region

using Windows.ApplicationModel.DataTransfer;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;

#endregion

namespace Board;

internal sealed partial class BoardCanvas
{
    static void AcceptTextDrop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.Text))
        {
            // Drags without text get no accepted operation.
            e.AcceptedOperation = DataPackageOperation.Move;
        }
    }

    /// <summary>
    /// Null or malformed input yields Guid.Empty, which IsNotEmptyGuid then rejects.
    /// </summary>
    static Guid ParseGuid(string? s) => Guid.TryParse(s, out Guid g) ? g : Guid.Empty;

    static bool IsNotEmptyGuid(Guid g) => g != Guid.Empty;

    static void MarkPointerHandled(object sender, PointerRoutedEventArgs e) => e.Handled = true;
}
