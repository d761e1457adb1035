// Stands in for the Voxel Busters native plug-in's billing store: no store is reached; it answers unpaid (a purchase fails, a restore finds nothing) unless a test's own call sets BillingStore.TestPaidProducts.
using System;

namespace VoxelBusters.NativePlugins
{
	public static partial class NPBinding
	{
		public static readonly BillingStore Billing = new BillingStore();
	}

	public class BillingStore
	{
		// The products the store treats as paid for: buying one succeeds and a restore finds them. Empty unless a test sets it.
		public static string[] TestPaidProducts { get; set; } = new string[0];

		// Answers with the requested products as found, and no error.
		public void RequestForBillingProducts(string[] productIds, Action<string[], string> onFinished)
		{
			Console.WriteLine("Billing: products " + string.Join(", ", productIds));
			onFinished(productIds, null);
		}

		public void BuyProduct(string productId, Action<string, bool> onFinished)
		{
			bool paid = Array.IndexOf(TestPaidProducts, productId) >= 0;
			Console.WriteLine("Billing: buy " + productId + (paid ? ": paid" : ": not paid"));
			onFinished(productId, paid);
		}

		public void RestorePurchases(Action<string[]> onFinished)
		{
			Console.WriteLine("Billing: restore " + TestPaidProducts.Length + " product(s)");
			onFinished((string[])TestPaidProducts.Clone());
		}
	}
}
