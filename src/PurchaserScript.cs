using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaserScript : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static so one store connection lasts across scene loads and shop visits.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private static PurchaserScript m_OpenPurchaser;             // The shop open now, which takes the store's answers.
    private static bool m_StoreCanMakePayments;                 // What the store said, kept for later shop visits.

	[HideInInspector]
	public delegate void MyCallback();
	[HideInInspector]
    public delegate void MyCallbackAndInt(int id);
	[HideInInspector]
	public delegate void MyCallbackAndString(string str);

	[HideInInspector]
    public bool canMakePayments;
    [HideInInspector]
    public MyCallback purchaserInitCallback;
    [HideInInspector]
    public MyCallbackAndString purchaserInitFailCallback;
    [HideInInspector]
    public MyCallbackAndString purchaserGeneralCallback;
    [HideInInspector]
    public MyCallbackAndInt purchaserSuccessCallback;

    // Product identifiers for all products capable of being purchased
    public static string kProductIDConsumableHints            = "com.milezo.qualavio.hints25";
    public static string kProductIDNonConsumableUnlockLevels  = "com.milezo.qualavio.unlock_levels";
    public static string kProductIDNonConsumableDisableAds    = "com.milezo.qualavio.disable_ads";

    private static Action<bool> av;

    void Start()
    {
		m_OpenPurchaser = this;
		// The Apple payment flag is read only during the first setup; later shops copy the stored
		// answer.
		canMakePayments = m_StoreCanMakePayments;
		// Setup starts only once; later shops reuse the static store.
		if (m_StoreController == null) InitializePurchasing();
    }
    
    public void InitializePurchasing() 
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }
        
        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            canMakePayments = builder.Configure<IAppleConfiguration>().canMakePayments;
            m_StoreCanMakePayments = canMakePayments;
        }

        //consumable or non-consumable items that influence purchase eligibility
        builder.AddProduct(kProductIDConsumableHints, ProductType.Consumable);
        builder.AddProduct(kProductIDNonConsumableUnlockLevels, ProductType.NonConsumable);
        builder.AddProduct(kProductIDNonConsumableDisableAds, ProductType.NonConsumable);
        
        // Kick off the remainder of the set-up with an asynchrounous call.
        UnityPurchasing.Initialize(this, builder);
    }


    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return (m_StoreController != null) && (m_StoreExtensionProvider != null);
    }

    public string ShopGetItemPrice(string item)
    {
        if ( IsInitialized() )
        {
            Debug.Log("ISO code " + m_StoreController.products.WithID(item).metadata.isoCurrencyCode);
            // Looks the product up by id and shows its store price with the currency code.
            return m_StoreController.products.WithID(item).metadata.localizedPrice.ToString() + " " + m_StoreController.products.WithID(item).metadata.isoCurrencyCode;
        }

        // Shown until the store has finished setting up.
        return "$-.--";
    }

    // Consumable, since Hints are repeatable
    public void BuyConsumableHints()
    {
        BuyProductID(kProductIDConsumableHints);
    }

    // Non-consumable, since this is a one-time only purchase
    public void BuyNonConsumableUnlockLevels()
    {
        BuyProductID(kProductIDNonConsumableUnlockLevels);
    }

    // Non-consumable, since this is a one-time only purchase
    public void BuyNonConsumableDisableAds()
    {
        BuyProductID(kProductIDNonConsumableDisableAds);
    }

    // Buy the product that matches the String param
    // On Successful purchase, ProcessPurchase(Product) is called
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // A product unknown to the store or not for sale is reported, not bought.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("*IAP* Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("*IAP* BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                // Failures reach the UI only when a callback is set; otherwise they are just
                // logged.
                if ( purchaserGeneralCallback != null) purchaserGeneralCallback( "IAP failed. Either the item was not found, or is currently not available" );
            }
        }
        else
        {
            Debug.Log("*IAP* BuyProductID FAIL. Not initialized.");
            if ( purchaserGeneralCallback != null) purchaserGeneralCallback( "IAP failed. The shop hasn't finished initializing." );
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("*IAP* RestorePurchases FAIL. Not initialized.");
            if ( purchaserGeneralCallback != null) purchaserGeneralCallback( "Restore failed. The shop hasn't finished initializing." );
            return;
        }

        // Restore runs only on iOS. Restored purchases arrive through ProcessPurchase like new
        // ones.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("*IAP* RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("*IAP* RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("*IAP* RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    
    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // The store keeps the first visit's listener: hand its answers to the shop open now.
        if (m_OpenPurchaser != this) { m_OpenPurchaser.OnInitialized(controller, extensions); return; }
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("*IAP* OnInitialized: PASS");
        
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Fires only for the shop open now, after forwarding.
        if ( purchaserInitCallback != null) purchaserInitCallback();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if (m_OpenPurchaser != this) { m_OpenPurchaser.OnInitializeFailed(error); return; }
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("*IAP* OnInitializeFailed InitializationFailureReason:" + error);

        // Each known failure gets a player-facing message; any other reason gets the generic one.
        string message;
        switch (error) {
          default:
            message = "The shop has failed to open";
            break;
          case InitializationFailureReason.PurchasingUnavailable:
            message = "In App Purchases are disabled at the moment";
            break;
          case InitializationFailureReason.NoProductsAvailable:
            message = "The items aren't for sale at the moment";
            break;
          case InitializationFailureReason.AppNotKnown:
            message = "The app failed to connect to the store";
            break;
        }

        if ( purchaserInitFailCallback != null) purchaserInitFailCallback( message );
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Forwarded to the shop open now, and its result is the one given to the store.
        if (m_OpenPurchaser != this) return m_OpenPurchaser.ProcessPurchase(args);
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumableHints, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("*IAP* ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// Adds 25 hints per purchase; the callback codes are 1 for hints, 2 for unlocking
			// levels, 3 for disabling ads.
			LevelProgressControl.control.RewardHintPot( 25 );
            if (purchaserSuccessCallback != null) purchaserSuccessCallback(1);
        }
        // A non-consumable product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumableUnlockLevels, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("*IAP* ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            LevelProgressControl.control.iapUnlockLevels = true;
            if (purchaserSuccessCallback != null) purchaserSuccessCallback(2);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumableDisableAds, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("*IAP* ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            LevelProgressControl.control.iapDisableAds = true;
            if (purchaserSuccessCallback != null) purchaserSuccessCallback(3);
        }

        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("*IAP* ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            if ( purchaserGeneralCallback != null) purchaserGeneralCallback( "IAP issue. Unrecognized product purchased. Please contact the developers." );
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (m_OpenPurchaser != this) { m_OpenPurchaser.OnPurchaseFailed(product, failureReason); return; }
        // Logs the store-specific id, which can differ from the ids above.
        Debug.Log(string.Format("*IAP* OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // The message is built only when a callback can show it.
        if ( purchaserGeneralCallback != null)
        {
            string retVal;
            switch (failureReason) {
              case PurchaseFailureReason.ExistingPurchasePending:
                retVal = "IAP Failed. A purchase is already in progress. Please try later.";
                break;
              case PurchaseFailureReason.PaymentDeclined:
                retVal = "IAP Failed. There was a problem with the payment.";
                break;
              case PurchaseFailureReason.ProductUnavailable:
                retVal = "IAP Failed. The selected item is currently unavailable.";
                break;
              case PurchaseFailureReason.PurchasingUnavailable:
                retVal = "IAP Failed. IAP's are currently unavailable.";
                break;
              case PurchaseFailureReason.SignatureInvalid:
                retVal = "IAP Failed. Signature validation of the purchase's receipt failed.";
                break;
              case PurchaseFailureReason.UserCancelled:
                retVal = "IAP Failed. The operation was cancelled.";
                break;
              default:
                retVal = "IAP Failed due to an unspecifed problem.";
                break;
            }
            
            purchaserGeneralCallback( retVal );
        }
    }
}
