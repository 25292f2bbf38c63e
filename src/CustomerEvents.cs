/*
 * Declares IEvent payload structs about customers. Most carry a customer group, some carry a
 * customer UI, and the served event also carries the dish nodes and a heart count. Being structs,
 * they are passed by value.
 */
using RS.Util;
using UnityEngine;

public struct CustomerSpawned : IEvent
{
    public CustomerGroup CustomerGroup;
}

public struct CustomerDespawned : IEvent
{
    public CustomerGroup CustomerGroup;
}

public struct CustomerRequestEvent : IEvent
{
    public CustomerGroup CustomerGroup;
}

public struct CustomerPayEvent : IEvent
{
    public CustomerGroup CustomerGroup;
}

public struct CustomerDishRequestEvent : IEvent
{
    public CustomerUI CustomerUI;
}

public struct CustomerServedEvent : IEvent
{
    public CustomerGroup Customer;
    public FinalNode[] Dish;
    public int HeartCount;
}

public struct CustomerCanBeServedEvent: IEvent
{
    public CustomerUI CustomerUI;
}
