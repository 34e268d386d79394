/*
 * A serializable pairing of an integer quantity with an identifying name.
 */
using UnityEngine;

[System.Serializable]
public class MoneyType
{
    public int quantity;
    public string identificationName;
}
