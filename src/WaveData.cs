/*
 * Holds one customer group's wave: customer type, group size, dine-in flag, dishes and the highest
 * score they can yield. It can be rolled from a WaveSpawnCustomer with a seeded generator or
 * assembled through the Builder. Both paths finish by computing maxScore from the dish prices plus
 * the type's bonus tips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class WaveData
{
    public CustomerTypeSO customerType;
    public int customerCount;
    public bool dineIn;
    public int maxScore;
    public List<FinalNode> dishes = new();

    /// <summary>
    /// Builder fields start empty, with an empty dish list. Build needs WithCustomerType to have
    /// been called first, because the constructor reads the type's bonus tips.
    /// </summary>
    public class Builder
    {
        private CustomerTypeSO _customerType;
        private int _customerCount;
        private bool _dineIn;
        
        public Builder WithCustomerType(CustomerTypeSO customerTypeSo)
        {
            this._customerType = customerTypeSo;
            return this;
        }
        
        private List<FinalNode> _dishes = new();
        public Builder WithDishes(List<FinalNode> dishes)
        {
            this._dishes = dishes;
            return this;
        }
        
        public Builder WithCustomerCount(int customerCount)
        {
            this._customerCount = customerCount;
            return this;
        }
        
        public Builder WithDineIn(bool dineIn)
        {
            this._dineIn = dineIn;
            return this;
        }
        
        
        public WaveData Build()
        {
            return new WaveData(_customerType, _customerCount, _dineIn, _dishes);
        }
    }

    /// <summary>
    /// Draws type, count and eat mode from rng in that order, so the same seed and call order give
    /// the same wave.
    /// </summary>
    public WaveData(WaveSpawnCustomer wsc, System.Random rng)
    {
        // Select difficulty interval
        float minFoodDifficulty = wsc.level.GetCustomerMinFoodDifficulty();
        float maxFoodDifficulty = wsc.level.GetCustomerMaxFoodDifficulty();

        customerType = wsc.customerTypes.GetWeightedRandom((item) => item.weight, rng).value;
        customerCount = wsc.customerCounts.GetWeightedRandom((vw => vw.weight), rng).value;
        // Mix dines in with probability one half.
        dineIn = 
            wsc.eatType == WaveSpawnCustomer.EatType.DineIn || 
                (wsc.eatType == WaveSpawnCustomer.EatType.Mix && rng.NextDouble() < 0.5);
        
        Vector2 customerDifficulty = customerType.foodDifficulty;
        
        float customerWaveDifficultyMin =  MathUtil.LerpInvExp(
            minFoodDifficulty, 
           maxFoodDifficulty, 
            customerDifficulty.x);
        
        float customerWaveDifficultyMax =  MathUtil.LerpInvExp(
            minFoodDifficulty, 
            maxFoodDifficulty, 
            customerDifficulty.y);

        dishes = wsc.level.GenerateDishesNormalized(
            amount: customerCount,
            minDifficultyNormalized: customerWaveDifficultyMin,
            maxDifficultyNormalized: customerWaveDifficultyMax,
            rng
        );

        // Example: dish prices 10 and 15 with bonus tips of 2.4 give RoundToInt(27.4), a maxScore
        // of 27.
        int scorePotential = dishes.Sum(dish => dish.price);
        float bonusTips = customerType.BonusTipsWithoutModifier;
        maxScore = Mathf.RoundToInt(scorePotential + bonusTips);
    }

    public WaveData(CustomerTypeSO customerType, int customerCount, bool dineIn, List<FinalNode> dishes)
    {
        this.customerType = customerType;
        this.customerCount = customerCount;
        this.dineIn = dineIn;
        // Stores the passed list itself, not a copy.
        this.dishes = dishes;

        int scorePotential = dishes.Sum(dish => dish.price);
        float bonusTips = customerType.BonusTipsWithoutModifier;
        maxScore = Mathf.RoundToInt(scorePotential + bonusTips);
    }
}
