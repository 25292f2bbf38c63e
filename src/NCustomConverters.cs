/*
 * Adds conversions to ParadoxNotion's TypeConverter so that graph values given as strings or
 * pickers can fill other parameter types.
 */
using System;
using Core.Dish;
using Core.Words;
using IngameDebugConsole;
using ParadoxNotion;
using UnityEngine;

public static class NCustomConverters
{
    /// <summary>
    /// Runs once automatically when the game loads and registers the lookup below.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        TypeConverter.AddConverter(new TypeConverter.CustomConverter(OnConvert));
    }

    /// <summary>
    /// For a string source it returns a converter that finds a scene Component of the target type
    /// by name, or a sprite from the sprite library by key. It also maps an ItemPicker to its word
    /// object. Any other pair of types gets null.
    /// </summary>
    static Func<object, object> OnConvert(Type sourceType, Type targetType)
    {

        if (sourceType == typeof(string))
        {
            if (typeof(Component).IsAssignableFrom(targetType))
            {
                return (value) => DebugLogConsole.FindObject(targetType, (string)value);
            }

            if (typeof(Sprite).IsAssignableFrom(targetType))
            {
                return (value) => GetSprite((string)value);
            }
        }

        if (sourceType == typeof(ItemPicker) && targetType == typeof(WordObject))
        {
            return (value) =>
            {
                // A value that is not an ItemPicker converts to null and does not throw.
                if (!(value is ItemPicker ip)) return null;
                return ip.wordObject;
            };
        }
        return null;
    }

    public static Sprite GetSprite(string value)
    {
        return SingletonSO<GlobalRef>.I.spriteLibrary.GetSprite(value);
    }
}
