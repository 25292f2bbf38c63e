/*
 * Turns one chat message into a game action. The constructor records the sender and local time and
 * keeps every word after the first as an argument. Execute copies those words onto the shared
 * GameCommand asset just before awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using TwitchLib.Client.Models;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class ChatCommand
{
    public GameCommand command;
    public string username;
    public DateTime timeStamp;
    public List<string> arguments;
    
    public ChatCommand(ChatMessage message, GameCommand submittedCommand)
    {
        arguments = new List<string>();
        this.command = submittedCommand;
        this.username = message.Username;
        this.timeStamp = DateTime.Now;
        
        ParseCommandArguments(message);
    }

    
    public void ParseCommandArguments(ChatMessage message)
    {
        // Split() breaks on whitespace, so "!rat cheese now" gives arguments "cheese" and "now".
        // Runs of spaces leave empty entries.
        var splitMessage = message.Message.Split();
        
        if(splitMessage.Length > 1)
        {
            for (int i = 1; i < splitMessage.Length; i++)
            {
                arguments.Add(splitMessage[i]);
            }
        }
    }


    public async UniTask Execute()
    {
        command.arguments = arguments.ToArray();
        await command.Execute();
    }

}
