/// <summary>
/// Enumerations for purchase mode, tracked purchase-dialog events, and the purchasable element and
/// bundle identifiers.
/// </summary>
public enum IAPMode
{
	Disabled,
	Enabled,
	Seperate
}

public enum IAPTrackingEvent
{
	IAPDialogOpen,
	IAPDialogClose,
	IAPClickBuy,
	IAPScrolled,
	IAPPaymentResult,
	IAPEnteringPayment
}

public enum IAPID
{
	Element_Yellow,
	Element_Orange,
	Element_Pink,
	Element_Blue,
	Bundle_All
}
