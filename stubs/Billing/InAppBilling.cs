// Stands for the Plugin.InAppBilling package (the stores' in-app purchases), which cannot be had
// here: a store that is reachable but answers unpaid. Only a test's own call to MarkPaid makes a
// product paid for this run.
namespace Plugin.InAppBilling;

public enum ItemType { InAppPurchase, Subscription }

public enum PurchaseState { Purchased, Canceled, Failed, PaymentPending, Unknown }

public enum PurchaseError { AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed, UserCancelled, GeneralError }

public class InAppBillingPurchase
{
	public string ProductId { get; set; }
	public PurchaseState State { get; set; }
	public string PurchaseToken { get; set; }
	public string TransactionIdentifier { get; set; }
	public bool? IsAcknowledged { get; set; }
}

public class InAppBillingPurchaseException : Exception
{
	public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) => PurchaseError = error;

	public PurchaseError PurchaseError { get; }
}

public interface IInAppBilling
{
	Task<bool> ConnectAsync(bool enablePendingPurchases = true);
	Task DisconnectAsync();
	Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
	Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
	Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
}

public static class CrossInAppBilling
{
	public static bool IsSupported => true;

	public static IInAppBilling Current { get; } = new UnpaidStore();

	private static readonly List<InAppBillingPurchase> Paid = new();

	/// <summary>For a test only: the product counts as bought from now on.</summary>
	public static void MarkPaid(string productId)
	{
		lock (Paid)
			Paid.Add(new InAppBillingPurchase { ProductId = productId, State = PurchaseState.Purchased, PurchaseToken = "test-" + Guid.NewGuid(), TransactionIdentifier = Guid.NewGuid().ToString(), IsAcknowledged = false });
	}

	private class UnpaidStore : IInAppBilling
	{
		public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

		public Task DisconnectAsync() => Task.CompletedTask;

		/// <summary>Nothing is charged: a product is purchased only when a test marked it paid.</summary>
		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
		{
			lock (Paid)
				return Task.FromResult(Paid.FirstOrDefault(p => p.ProductId == productId)
					?? new InAppBillingPurchase { ProductId = productId, State = PurchaseState.Failed });
		}

		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
		{
			lock (Paid)
				return Task.FromResult<IEnumerable<InAppBillingPurchase>>(Paid.ToList());
		}

		public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
		{
			lock (Paid)
				return Task.FromResult<IEnumerable<(string, bool)>>(transactionIdentifier
					.Select(id => (id, Paid.Any(p => p.TransactionIdentifier == id))).ToList());
		}
	}
}
