namespace GoW2Launcher {
/// <summary>
/// Button role; Play is distinct from Primary and Secondary.
/// </summary>
internal enum ButtonKind { Primary, Secondary, Play }
} // namespace GoW2Launcher
