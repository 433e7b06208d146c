/*
 * Body sent by RPC.Post, naming a game and a user id.
 */
using UnityEngine;

public class Request
{
	public int Game;
	public int UserId;
}
