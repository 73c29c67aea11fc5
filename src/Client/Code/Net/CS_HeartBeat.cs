/*
 * Event with no behaviour of its own; TM_TickTestNet starts it by name and sends it.
 */
using Logic;

public class CS_HeartBeat : Logic.CEvent
{}
