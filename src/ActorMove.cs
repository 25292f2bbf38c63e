/*
 * A NodeCanvas action that walks its Actor to a blackboard Transform, normally or as a moonwalk,
 * and reports success or failure to the graph. The walk can be cancelled when the task is
 * interrupted.
 */
using System;
using System.Threading;
using Core.Words;
using Cysharp.Threading.Tasks;
using I2.Loc;
using ParadoxNotion.Design;
using UnityEngine.Events;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using ParadoxNotion;
using UnityEngine;

public class ActorMove : ActionTask<Actor>
{
    public BBParameter<Transform> location;
    public BBParameter<bool> isMoonwalk = false;
    /// <summary>
    /// When false, the task reports success at once while the walk goes on.
    /// </summary>
    public bool waitActionFinish = true;
    /// <summary>
    /// A new source is made for each execution so that OnStop cancels only the latest walk.
    /// </summary>
    private CancellationTokenSource cts;
    
    protected override async void OnExecute()
    {
        // Unity's null check also catches a destroyed Transform, which ends the task with failure
        // before any walk starts.
        if (!location.value)
        {
            EndAction(false);
            return;
        }

        cts = new CancellationTokenSource();
        
        try
        {
            UniTask task =  agent.GoToWorld(location.value, isMoonwalk.value ? WalkType.Moonwalk : WalkType.Normal,cts.Token);
            if (waitActionFinish)
            {
                await task;
            }
            EndAction(true);
        }
        catch (Exception e)
        {
            EndAction(false);
        }
    }

    protected override void OnStop(bool interrupted)
    {
        // A normal stop leaves the walk running, and only an interrupted stop cancels it.
        if(interrupted) cts?.Cancel();
    }
}
