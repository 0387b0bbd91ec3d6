/*
 * Serializable snapshot of game state that SaveManager writes to and reads from JSON; the
 * constructor stores each argument in the field of the same name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class SaveData
{
    public float Money;
    public float[] Values;
    /// <summary>
    /// Keyed by product ID with a count per key; Recycling spawns one trash item per unit of
    /// StoredEmptyProducts.
    /// </summary>
    public Dictionary<int, int> StoredProducts;
    public Dictionary<int, int> StoredEmptyProducts;
    
    public int CorrectRecycled;
    public int UncorrectRecycled;

    public float MoneySpent;
    public int ActualQuestState;
    public int SkippedDays;

    public int[][] Productions;

    public List<int> LastEatenProducts;
    /// <summary>
    /// The initializer of 1 is overwritten by the constructor argument.
    /// </summary>
    public int EatHealthBonus = 1;

    public List<DataQuestion> Questions;
    public int CorrectAnswers;
    public int IncorrectAnswers;

    public int DayCounter;
    public int DailyEatCounter;

    /// <summary>
    /// Arrays, lists and dictionaries are stored by reference, so later changes to the caller's
    /// collections show in this snapshot. With no parameterless constructor, Json.NET creates
    /// instances through this one, matching parameter names to JSON properties.
    /// </summary>
    public SaveData(float money, float[] values, Dictionary<int, int> storedProducts, Dictionary<int, int> storedEmptyProducts, 
                    int correctRecycled, int uncorrectRecycled, float moneySpent,
                    int actualQuestState, int skippedDays, int[][] productions, List<int> lastEatenProducts, int eatHealthBonus,
                    List<DataQuestion> questions, int correctAnswers, int incorrectAnswers, int dayCounter, int dailyEatCounter)
    {
        this.Money = money;
        this.Values = values;
        this.StoredProducts = storedProducts;
        this.StoredEmptyProducts = storedEmptyProducts;
        this.CorrectRecycled = correctRecycled;
        this.UncorrectRecycled = uncorrectRecycled;
        this.MoneySpent = moneySpent;
        this.ActualQuestState = actualQuestState;
        this.SkippedDays = skippedDays;
        this.Productions = productions;

        this.LastEatenProducts = lastEatenProducts;
        this.EatHealthBonus = eatHealthBonus;

        this.Questions = questions;
        this.CorrectAnswers = correctAnswers;
        this.IncorrectAnswers = incorrectAnswers;

        this.DayCounter = dayCounter;
        this.DailyEatCounter = dailyEatCounter;
    }	
    
}
