/*
 * Handles the server's replies to pet requests: name, greeting tip, use, feed, evolve, combine,
 * star and skill level-up, and equip. Each response handler follows the same path. It dumps the
 * reply and reads its RESULT code. On ERROR_NONE it copies identifying fields from its own request
 * object onto the reply, then passes the reply to a named PetWindow action through UI.RunActive.
 * Any other code goes to UI.ShowTopMessage instead, and the window action is not run.
 */
using UnityEngine;
using Logic;

/// <summary>
/// Declares nothing beyond an empty constructor, so any behaviour comes from NetRequest.
/// </summary>
internal class CS_RequestPetList : NetRequest
{
    public CS_RequestPetList()
    {
	}

};


internal class CS_SetPetName : tNetEvent
{
    public CS_SetPetName()
    {

    }
	override public void _OnResp(tEvent respEvent)
	{
        // The reply is dumped before the result check, on success and failure alike.
        respEvent.Dump();

        // RESULT is unboxed to int and then cast to ERROR_CODE. Only ERROR_NONE counts as success;
        // every other value is shown as a top message.
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            // Unqualified get reads this request's own fields. The ID and NAME it carried are
            // written onto the reply for the ChangeNameSuccess handler.
            respEvent.set("ID", (int)(get("ID")));
            respEvent.set("NAME", get("NAME").ToString());

            UI.RunActive("PetWindow", "ChangeNameSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
	}	
};

internal class CS_SetPetTip : tNetEvent
{
    public CS_SetPetTip()
    {

    }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            respEvent.set("ID", (int)(get("ID")));
            respEvent.set("TIP", get("TIP").ToString());

            UI.RunActive("PetWindow", "ChangeGreetingSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
};

internal class CS_UsePet : tNetEvent
{
    public CS_UsePet()
    {
    }
    
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            respEvent.set("ID", (int)(get("ID")));
            
            UI.RunActive("PetWindow", "FightSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
};

internal class CS_FeedPet : tNetEvent
{
    public CS_FeedPet()
    {

    }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            // Feeding forwards three request fields under the same keys: ITEM_INDEX, COUNT and ID.
            respEvent.set("ITEM_INDEX", (int)(get("ITEM_INDEX")));
            respEvent.set("COUNT", (int)(get("COUNT")));
            respEvent.set("ID", (int)(get("ID")));

            UI.RunActive("PetWindow", "FeedSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
};

internal class CS_PetEvolve : tNetEvent
{
    public CS_PetEvolve()
    {

    }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            respEvent.set("ID", (int)(get("ID")));

            UI.RunActive("PetWindow", "EvolveSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }

    }
};

internal class CS_PetCombine : tNetEvent
{
    public CS_PetCombine()
    {

    }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            // Unlike the other handlers, combine forwards only INDEX and no ID.
            respEvent.set("INDEX", (int)(get("INDEX")));

            UI.RunActive("PetWindow", "ComposeSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }

    }
};

internal class CS_PetStarLevelUp : tNetEvent
{
    public CS_PetStarLevelUp()
    {

    }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            respEvent.set("ID", (int)(get("ID")));

            UI.RunActive("PetWindow", "RisingStarSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }

    }
};

internal class CS_UsePetEquip : tNetEvent
{
    public CS_UsePetEquip()
    {

    }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            // Keys are renamed on the way: request ITEM_INDEX becomes INDEX and SLOT becomes POS.
            // WearEquipSuccess therefore reads the reply's names, not the request's.
            respEvent.set("INDEX", (int)(get("ITEM_INDEX")));
            respEvent.set("POS", (int)(get("SLOT")));
            respEvent.set("ID", (int)(get("ID")));

            UI.RunActive("PetWindow", "WearEquipSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
};

internal class CS_PetSkillLevelUp : tNetEvent
{
    public CS_PetSkillLevelUp()
    {

    }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");

        if (result == ERROR_CODE.ERROR_NONE)
        {
            // SLOT is forwarded as POS, the same key name the equip reply uses.
            respEvent.set("POS", (int)(get("SLOT")));
            respEvent.set("ID", (int)(get("ID")));

            UI.RunActive("PetWindow", "SkillUpgradeSuccess", respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
};
