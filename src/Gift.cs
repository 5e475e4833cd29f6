/*
 * Tags an object with a gift type and an integer cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gift : MonoBehaviour
{
    public GiftHandler.Gifts giftType;
    public int giftCost;
}
