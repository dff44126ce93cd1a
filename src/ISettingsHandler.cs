/// <summary>
/// Callbacks for the sensitivity and brightness sliders and night toggle.
/// </summary>
public interface ISettingsHandler
{
    void OnSensivitySlide(float value);
    void OnBrightnessSlide(float value);
    void OnNightClick(bool value);
}
