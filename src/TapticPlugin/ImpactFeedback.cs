/*
 * Impact strengths, passed as int: Light 0, Medium 1, Heavy 2.
 */
namespace TapticPlugin {
    public enum ImpactFeedback {
        Light,
        Medium,
        Heavy
    }
}
