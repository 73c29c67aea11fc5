using UnityEngine;
using Core;
using DataTable;
using Core.DataCenter;
using Net;
using Logic;

public class LoginConnectWindow:tWindow{
	
	public LoginConnectWindow() : base(){
	}	
}
