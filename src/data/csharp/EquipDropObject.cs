/*
 * An equipment drop that uses ItemDropObject behaviour unchanged.
 */
using System.Runtime.CompilerServices;

public class EquipDropObject : ItemDropObject
{
}
