/*
 * A chat command asset that, when given at least one argument, spawns the global rat prefab
 * labelled with the first argument. It waits until that rat's disappear event fires.
 * CheckValidUsage allows use only while the toggle is on and a RestaurantManager exists in the
 * scene.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TwitchLib.Client.Models;
using UnityAtoms.BaseAtoms;
using UnityEngine;

[CreateAssetMenu(fileName = "Game Command")]
public class GameCommand : ScriptableObject
{
    public string commandString;
    public string shortString;
    public string[] arguments;
    public BoolVariable commandSetting;

    public async UniTask Execute(CancellationToken ct = default)
    {
        // Only execute if we have at least 1 argument.
        if (arguments.Length == 0) return;
        
        // Fetch a rat
        Rat rat = Instantiate(SingletonSO<GlobalRef>.I.RatTwitchPrefab);
        rat.wordObject.SetConstantText(arguments[0]);
        
        await rat.onMouseDisappear.OnInvokeAsync(ct);
    }

    public bool CheckValidUsage()
    {
        if (!commandSetting.Value) return false;
        
        var sceneCheck = FindObjectOfType<RestaurantManager>() != null;
        if (sceneCheck == false) return false;
        
        return true;
    }
}
