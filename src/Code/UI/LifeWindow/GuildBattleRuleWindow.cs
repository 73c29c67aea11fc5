/*
 * Gives RuleWindow the format string for the guild battle rule config keys.
 */
using Logic;
public class GuildBattleRuleWindow : RuleWindow 
{
    public GuildBattleRuleWindow() {}
    public override string GetConfigField()
    {
        return "GUILD_BATTLE_RULE_{0}";
    }
}
