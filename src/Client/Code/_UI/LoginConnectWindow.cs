/*
 * Window type with no behaviour beyond what tWindow provides.
 */
using UnityEngine;
using Core;
using DataTable;
using Logic;

public class LoginConnectWindow:tWindow{
	
	public LoginConnectWindow() : base(){
	}	
}
