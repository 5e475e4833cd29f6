/*
 * Grants gems for completed in-app purchases: Fulfill maps the product id to 100, 500 or 1000
 * gems, adds them to the loaded profile and saves it through DatabaseManager, while
 * FulfillmentFail only logs. Unknown ids log and grant nothing, because a zero reward skips the
 * update.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppPurchaseHandler : MonoBehaviour
{
    public void Fulfill(Product product)
    {
        if (product != null)
        {
            int rewardAmount = 0;
            switch(product.definition.id)
            {
                case "com.parchis2D.100gems":
                    rewardAmount = 100;
                    break;

                case "com.parchis2D.500gems":
                    rewardAmount = 500;
                    break;

                case "com.parchis2D.1000gems":
                    rewardAmount = 1000;
                    break;

                default:
                    Debug.Log(string.Format("Unrecognized productId \"{0}\"", product.definition.id));
                    break;
            }

            if(rewardAmount > 0)
            {
                Globals.profileDetails.Gems += rewardAmount;
                // Saving right after adding keeps the stored gem count in step with the in-memory
                // profile.
                FindObjectOfType<DatabaseManager>().UpdateTable<PlayerProfile>(Globals.profileDetails);
            }
        }
    }

    public void FulfillmentFail(Product product, PurchaseFailureReason reason)
    {
        if(product != null)
        {
            Debug.Log(string.Format("Fail to fullfill productId \"{0}\"", product.definition.id));
            Debug.Log("Reason is : " + reason);
        }
    }
}
