/*
 * A serializable payload holding the token that the login requests return.
 */
using System;

[Serializable]
public class ZenvarelToken {
	public string token;
}
