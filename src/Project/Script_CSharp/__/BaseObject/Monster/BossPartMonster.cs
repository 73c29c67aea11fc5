/*
 * A passive monster: both StartAI overloads return null, shadow setup, shake and the start of
 * super armor do nothing, and it always reports super armor.
 */
using UnityEngine;


public class BossPartMonster : GameMonster
{

	
	public BossPartMonster (){
	}


	public override void	InitShadow()
	{
	}
	protected override AINode StartAI(){ return null; }
	public override ObjectAI	StartAI	( string aiName ){ return null; }
	
	public override bool 	IsSuperArmor	()
	{
		 return true;
	}
	
	public override void 	OnStartSuperArmor	(  )
	{
	}

	
	public override void 	StartShake				( float 	rate,float rotationAngle,float time )
	{
		
	}


}
