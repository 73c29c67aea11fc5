/*
 * The shop list request type registered by ShopWindow; it adds nothing to NetRequest.
 */
using UnityEngine;

using Logic;

public class CS_RequestShopList : NetRequest
{
	public CS_RequestShopList ()
	{}
}
