// The game's request to the server: files name it without Logic (ArenaEventHandle.cs, CS_RequestCheckSDK.cs)
public class tNetEvent : Logic.tNetEvent
{
}
