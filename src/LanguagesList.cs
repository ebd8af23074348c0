/*
 * Lists selectable languages, with System first ahead of the specific languages.
 */
using UnityEngine;

public enum LanguagesList
{
    System,
    English,
    German,
    Spanish, 
    French,
    Italian,
    Japanese,
    Korean, 
    Dutch, 
    Portuguese,
    Russian,
    ChineseSimplified

}
