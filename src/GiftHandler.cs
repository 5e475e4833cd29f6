/*
 * Animates a gift passing from one player to another. Start maps each Gifts value to a sprite.
 * SendGift finds both players by matching RollDice.typeIs to their chip colour, spawns the gift
 * prefab at the sender's dice parent, sets its icon and adds a SendingGift component that moves it
 * toward the receiver's dice parent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GiftHandler : MonoBehaviour
{
    public enum Gifts
    {
        BASEBALL_CAP, BIG_ROSE, BOWL, CAT, CIGGARATE, COFFEE, DONKEY, DOUBLE_ROSE, COWBOY_HAT, HEART, LION, MONKEY,
        PIRATES_FLAG, PRINCESS_CROWN, SINGLE_ROSE, SAND_CLOCK, DANGER_SYMBOL, SKULL_HEAD, SLEEPERS, TEA_CUP, TURKISH_CAP
    }

    public GameObject giftPrefab;

    public Transform giftParent;

    /// <summary>
    /// Must hold 21 sprites in enum order, indices 0 to 20; a shorter array throws an index error
    /// when Start builds the dictionary.
    /// </summary>
    public Sprite[] giftSprites;
    Dictionary<Gifts /*Name*/, Sprite /*Images*/> giftsDictionary;

    private void Awake()
    {
        
    }

    private void Start()
    {
        // Built in Start, so SendGift called before Start runs finds no dictionary.
        giftsDictionary = new Dictionary<Gifts, Sprite>
        {
            {Gifts.BASEBALL_CAP, giftSprites[0]},
            {Gifts.BIG_ROSE, giftSprites[1] },
            {Gifts.BOWL, giftSprites[2] },
            {Gifts.CAT, giftSprites[3]},
            {Gifts.CIGGARATE, giftSprites[4]},
            {Gifts.COFFEE, giftSprites[5]},
            {Gifts.DONKEY, giftSprites[6]},
            {Gifts.DOUBLE_ROSE, giftSprites[7]},
            {Gifts.COWBOY_HAT, giftSprites[8]},
            {Gifts.HEART, giftSprites[9]},
            {Gifts.LION, giftSprites[10]},
            {Gifts.MONKEY, giftSprites[11]},
            {Gifts.PIRATES_FLAG, giftSprites[12]},
            {Gifts.PRINCESS_CROWN, giftSprites[13]},
            {Gifts.SINGLE_ROSE, giftSprites[14]},
            {Gifts.SAND_CLOCK, giftSprites[15]},
            {Gifts.DANGER_SYMBOL, giftSprites[16]},
            {Gifts.SKULL_HEAD, giftSprites[17]},
            {Gifts.SLEEPERS, giftSprites[18]},
            {Gifts.TEA_CUP, giftSprites[19]},
            {Gifts.TURKISH_CAP, giftSprites[20]},
        };
    }

    GameObject InsantiateGift(Transform startPoint)
    {
        // The gift appears at the sender's position and rotation, parented under giftParent.
        return Instantiate(giftPrefab, startPoint.position, startPoint.rotation, giftParent);
    }


    public void SendGift(Gifts giftType, Globals.ChipColorType playerToSend, Globals.ChipColorType sendingPlayerType)
    {

        // Both colours need a matching RollDice; if Find returns null, reading .transform throws.
        Transform startPoint = FindObjectsOfType<RollDice>().ToList().Find(x => x.typeIs.Equals(sendingPlayerType)).transform.parent;
        Transform endPoint = FindObjectsOfType<RollDice>().ToList().Find(x => x.typeIs == playerToSend).transform.parent;

        GameObject giftObject = InsantiateGift(startPoint);
        // The prefab must have a child named "Icon" with an Image component.
        giftObject.transform.Find("Icon").GetComponent<Image>().sprite = giftsDictionary[giftType];

        // The mover is added at runtime and sent straight to the receiver's dice parent.
        giftObject.AddComponent<SendingGift>();
        giftObject.GetComponent<SendingGift>().MoveGift(endPoint);

    }
}
