/// <summary>
/// Uses the cycling effect animation inherited from UIEffectWindow unchanged.
/// </summary>
public class UIEffectSoldierWindow : UIEffectWindow
{

}
