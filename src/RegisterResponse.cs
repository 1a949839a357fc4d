/*
 * Holds one message string parsed from a server reply.
 */
using System;
using TMPro;

[Serializable]
public class RegisterResponse
{   
    public string message;
}
