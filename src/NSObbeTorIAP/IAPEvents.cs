/*
 * Defines the possible purchase outcomes and the callback shapes for initialization success and
 * purchase results, which also carry a string id.
 */
namespace NSObbeTorIAP
{
    public enum IAPPurchaseResult
    {
        Succesful,
        Failed,
        AlreadyOwned,
        Cancelled
    }

    public delegate void OnInitializeResult(bool success);
    public delegate void OnPurchaseResult(IAPPurchaseResult result, string id);
}
