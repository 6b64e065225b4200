/*
 * Declares six shared RoutedCommands for playback-style controls: fast forward, back off, pause,
 * continue, stop and play. A RoutedCommand carries no logic of its own; an element along the route
 * with a matching CommandBinding runs the handler.
 */
using System.Windows;
using System.Windows.Input;

namespace UltData.Commands;

public static class ControlCommand
{
    public static RoutedCommand FastForward { get; } = new("FastForward", typeof(ControlCommand));
    public static RoutedCommand BackOff { get; } = new("BackOff", typeof(ControlCommand));

    public static RoutedCommand Paused { get; } = new("Paused", typeof(ControlCommand));

    public static RoutedCommand Continue { get; } = new("Continue", typeof(ControlCommand));

    public static RoutedCommand Stop { get; } = new("Stop", typeof(ControlCommand));
    public static RoutedCommand Play { get; } = new("Play", typeof(ControlCommand));
}
