/// <summary>
/// The target of the chosen level, kept by TargetHolder.
/// </summary>
public class Target {
}
