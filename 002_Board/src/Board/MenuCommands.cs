/*
 * Groups the four menu actions passed around as one value.
 */
namespace Board;

internal sealed record MenuCommands(
    Action Settings,
    Action Walkthrough,
    Action Quit,
    Action License
);
