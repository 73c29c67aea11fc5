/*
 * Gives the base rule window its config key pattern, which has one {0} slot.
 */
using UnityEngine;

public class GuildStageRuleWindow : RuleWindow 
{
    public override string GetConfigField()
    {
        return "GUILD_DUNGEON_RULE_{0}";
    }
}
