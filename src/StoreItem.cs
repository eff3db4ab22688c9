/*
 * Base for store entries that show one of three labels — price, check mark or coming soon —
 * according to an item state. Subclasses implement RefresItem and switch state through Enable or
 * Disable; assigning State goes through the same SetState. Each state shows exactly one label and
 * hides the other two.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class StoreItem : MonoBehaviour
{
	#region Editor references

	[SerializeField]
	protected Text priceLabelText;
	[SerializeField]
	protected GameObject priceLabel;
	[SerializeField]
	protected GameObject checkLabel;
	[SerializeField]
	protected GameObject comingSoonLabel;
	[SerializeField]
	protected string productID;
	#endregion

	#region Properties

	protected StoreScreen.ItemState currentState;
	public StoreScreen.ItemState State
	{
		get
		{
			return currentState;
		}
		set
		{
			SetState(value);
		}
	}

	public string ProductID
	{
		get
		{
			return productID;
		}
	}
	#endregion

	#region Methods

	public abstract void RefresItem();

	protected void Enable(bool isUnlocked)
	{
		if(isUnlocked)
		{
			SetState(StoreScreen.ItemState.unlocked);
		}
		else
		{
			SetState(StoreScreen.ItemState.locked);
		}
	}

	protected void Disable()
	{
		SetState(StoreScreen.ItemState.comingsoon);	
	}

	protected void SetState(StoreScreen.ItemState state)
	{
		switch (state)
		{
			case StoreScreen.ItemState.locked:
				priceLabel.SetActive(true);
				// The price is fetched from the IAP controller each time the item becomes locked,
				// so it reflects the controller's current value.
				priceLabelText.text = Director.IAPController.GetProductPrice(productID); 
				checkLabel.SetActive(false);
				comingSoonLabel.SetActive(false);
				currentState = state;
				break;
			case StoreScreen.ItemState.unlocked:
				checkLabel.SetActive(true);
				priceLabel.SetActive(false);
				comingSoonLabel.SetActive(false);
				currentState = state;
				break;
			case StoreScreen.ItemState.comingsoon:
				comingSoonLabel.SetActive(true);
				priceLabel.SetActive(false);
				checkLabel.SetActive(false);
				currentState = state;
				break;
			// Any other state changes no label and leaves currentState as it was.
			default:
				break;
		}
	}
	#endregion

}
