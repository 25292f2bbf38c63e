using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.BehaviourTrees;

/// <summary>
/// Loaded as the Resources asset named "TutorialRef".
/// </summary>
public class TutorialRef : SingletonSO<TutorialRef>
{
    [Header("Gameplay")]
    public BehaviourTree CustomerSpawn;

    /// <summary>
    /// Orders for the first 5 customers (type doesn't matter), Can be changed later.
    /// First time customer steal, would also appear on the first customer to steal.
    /// </summary>
    public BehaviourTree CustomerOrder;
    /// <summary>
    /// For the first 5 customers (type doesn't matter), Can be changed later.
    /// First time customer steal, would also appear on the first customer to steal.
    /// </summary>
    public BehaviourTree CustomerWantToPay;
    /// <summary>
    /// First Customer Occurance
    /// </summary>
    public BehaviourTree CustomerCanBeServed;
    /// <summary>
    /// First Time Object is added to tray only
    /// </summary>
    public BehaviourTree AddToTray;
    public BehaviourTree FullTray;


    public BehaviourTree RatSpawn;
    public BehaviourTree RatSteal;

    public BehaviourTree UpgradeScene;
    public BehaviourTree SideQuest;

    [Header("Food")]
    public List<DishTutorial> DishTutorials = new();
    [Serializable]
    public struct DishTutorial
    {
        public FinalNode dish;
        public BehaviourTree tutorial;
    }

    [Header("Mini Game")]
    public List<MiniGameTutorial> MiniGameTutorials = new();
    [Serializable]
    public struct MiniGameTutorial
    {
        public MiniGameNode miniGame;
        public BehaviourTree tutorial;
    }

    [Header("Customer")]
    public List<CustomerTutorial> CustomerTutorials = new();
    [Serializable]
    public struct CustomerTutorial
    {
        public CustomerTypeSO customer;
        public BehaviourTree tutorial;
    }
    /// <summary>
    /// With no matching entry, FirstOrDefault yields a default struct, so this returns null. When
    /// entries repeat, the first match wins.
    /// </summary>
    public BehaviourTree FindCustomerTutorial(CustomerTypeSO customer)
    {
        // A null argument matches an entry whose customer is unassigned.
        return CustomerTutorials.FirstOrDefault(customerTutorial => customerTutorial.customer == customer).tutorial;
    }

    public BehaviourTree FindDishTutorial(FinalNode dish)
    {
        return DishTutorials.FirstOrDefault(dishTutorial => dishTutorial.dish == dish).tutorial;
    }

    public BehaviourTree FindMiniGameTutorial(MiniGameNode miniGame)
    {
        return MiniGameTutorials.FirstOrDefault(miniGameTutorial => miniGameTutorial.miniGame == miniGame).tutorial;
    }
}
