/*
 * Opens only when given an int, reads it as an eProperty, shows the icon matching it and hides the
 * other three; eDark maps to the poison icon, and any other value hides all four.
 */
using UnityEngine; 

public class BattlePropertyWindow : tWindow
{
    public BattlePropertyWindow()
    { }

    public override void Open(object param)
    {
        if (param.GetType() != typeof(int))
        { return; }

        base.Open(param);
        int paramType = (int)param;
        eProperty property = (eProperty)paramType;

        SetVisible(property == eProperty.eIce, new string[] { "property_ice" } );
        SetVisible(property == eProperty.eFire, new string[] { "property_fire" });
        SetVisible(property == eProperty.eLight, new string[] { "property_light" });
        SetVisible(property == eProperty.eDark, new string[] { "property_poison" });
    }
}
