/*
 * Maps a guide type name, ignoring case, to a new guide flag function object and hands it the
 * config record through InitConfig. An unknown type name returns null without initialising
 * anything.
 */
using System.Collections.Generic;

/// <summary>
/// 引导标识的方法工厂
/// </summary>
class GuideFlagFunctionFactory
{
    //每种引导标识的方法的最大数量
    private static Dictionary<string, int> mMaximumFunctionNumberDict;

    /// <summary>
    /// 创建新的引导标识方法实例
    /// </summary>
    /// <param name="guideType">引导类型</param>
    /// <returns>新的引导类实例指针</returns>
    public static GuideFlagFunction CreateNewGuideFlagFunction(string guideType, DataTable.DataRecord configCfg)
    {
        GuideFlagFunction newGuideFlagFunction = null;

        // ToLower makes matching ignore case, so "Jump" and "JUMP" both give
        // JumpGuideFlagFunction; a null guideType throws here.
        switch (guideType.ToLower())
        {
            case "prologue":
                newGuideFlagFunction = new PrologueGuideFlagFunction();
                break;
            case "movement":
                newGuideFlagFunction = new MovementGuideFlagFunction();
                break;
            case "wait":
                newGuideFlagFunction = new WaitGuideFlagFunction();
                break;
            case "skill":
                newGuideFlagFunction = new SkillGuideFlagFunction();
                break;
            // "skill" and "skills" are separate cases that create different classes.
            case "skills":
                newGuideFlagFunction = new SkillsGuideFlagFuncion();
                break;
                case "jump":
                newGuideFlagFunction = new JumpGuideFlagFunction();
                break;
            case "attack":
                newGuideFlagFunction = new AttackGuideFlagFunction();
                break;
            case "jumpattack":
                newGuideFlagFunction = new JumpAttackGuideFlagFunction();
                break;
            case "kill":
                newGuideFlagFunction = new KillGuideFlagFunction();
                break;
            case "newarea":
                newGuideFlagFunction = new NewAreaOpenGuideFlagFunction();
                break;
            case "settlement":
                newGuideFlagFunction = new SettlementGuideFlagFunction();
                break;
            case "script":
                newGuideFlagFunction = new ScriptGuideFlagFunction();
                break;
            // Some case strings don't match their class names: "stagetalk" creates
            // StageTalkGuideFunction, and "storyline" creates StoryLineAwakerGuideFlagFunction.
            case "stagetalk":
                newGuideFlagFunction = new StageTalkGuideFunction();
                break;
            case "storyline":
                newGuideFlagFunction = new StoryLineAwakerGuideFlagFunction();
                break;
            // An unmatched name leaves the result null, so callers must check before using it.
            default:
                break;
        }

        // InitConfig runs only on a created instance, so configCfg is ignored for unknown types.
        if (newGuideFlagFunction != null)
        {
            newGuideFlagFunction.InitConfig(configCfg);
        }

        return newGuideFlagFunction;
    }
}
