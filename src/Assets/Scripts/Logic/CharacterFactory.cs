/*
 * Factory that reports the character object type and creates new Character instances.
 */
using UnityEngine;

public class CharacterFactory : RoleFactory
{
    public CharacterFactory()
    {
    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eCHARACTER;
    }

    public override BaseObject NewObject()
    {
        return new Character();
    }
}
