namespace TackNote { public sealed class Tombstone { public Guid Id { get; set; } public DateTime DeletedAt { get; set; } } }
