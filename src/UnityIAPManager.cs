/*
 * Sells the SPARQ packs of productDictionary (keyed by store product id) through Unity IAP. The
 * store starts up on Start; BuyProductID starts a purchase, and a paid purchase adds the pack's
 * SPARQs. A failed purchase or store tells the player with a message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class UnityIAPManager : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Set in Awake to the manager that woke last; nothing here ever clears it.
	/// </summary>
	public static UnityIAPManager instance;

	/// <summary>
	/// Start registers each key here as a consumable store product, and ProcessPurchase looks up
	/// the bought id here to find the SPARQs to add.
	/// </summary>
	public static Dictionary<string, IAPProduct> productDictionary = new Dictionary<string, IAPProduct> {
		{ "sparqs_500", new IAPProduct ("500 SPARQs", 500, 0.99f) },
		{ "sparqs_1200", new IAPProduct ("1,200 SPARQs", 1200, 1.99f) },
		{ "sparqs_3500", new IAPProduct ("3,500 SPARQs", 3500, 4.99f) }
	};

	private GameController gameController;
	/// <summary>
	/// Stays null until OnInitialized runs, and for good if initialization fails; BuyProductID
	/// treats null as a closed store.
	/// </summary>
	private IStoreController storeController;

	void Awake() {
		instance = this;
		GameObject go = GameObject.FindWithTag ("GameController");
		if (go != null) {
			gameController = go.GetComponent<GameController> ();
		}
		if (gameController == null) {
			Debug.Log ("Cannot Find Game Controller");
		}
	}

	void Start() {
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		foreach (string id in productDictionary.Keys) {
			builder.AddProduct (id, ProductType.Consumable);
		}
		// Initialization finishes later, through OnInitialized or OnInitializeFailed on this
		// listener.
		UnityPurchasing.Initialize (this, builder);
	}

	public void BuyProductID(string productId) {
		Product product = storeController != null ? storeController.products.WithID (productId) : null;
		if (product != null && product.availableToPurchase) {
			storeController.InitiatePurchase (product);
		} else {
			gameController.uiController.modalPanelGenerator.GenericConfirm ("The store is not available right now. Try again later!");
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		storeController = controller;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.LogWarning ("Store failed to initialize: " + error);
	}

	/// <summary>
	/// An id missing from productDictionary adds nothing but still answers Complete, which tells
	/// Unity IAP the purchase has been handled so it is not delivered again.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		IAPProduct p;
		if (productDictionary.TryGetValue (e.purchasedProduct.definition.id, out p)) {
			gameController.AdjustSparqs (p.sparqAmount);
			// N0 uses the current culture's digit grouping, so 1200 shows as 1,200 under English
			// settings.
			gameController.uiController.modalPanelGenerator.GenericConfirm ("Purchase complete! " + p.sparqAmount.ToString ("N0") + " SPARQs added!");
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		gameController.uiController.modalPanelGenerator.GenericConfirm ("Purchase failed (" + reason + "). You have not been charged.");
	}
}
