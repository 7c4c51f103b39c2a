using System.Collections.Generic;

/// <summary>
/// Sends a store receipt to the verification server; an answer of "1000" lets ShopManager deliver
/// the product.
/// </summary>
public class ReceiptVerification : Base {

	public class Receipt {
		public string platform;		// "1" Google Play, "2" App Store
		public string receipt;		// App Store receipt
		public bool sandbox;
		public string originalJson;	// Google Play signed purchase data
		public string signature;
		public string publicKey;

		public Receipt(string platform, string receipt, bool sandbox, string originalJson, string signature, string publicKey) {
			this.platform = platform;
			this.receipt = receipt;
			this.sandbox = sandbox;
			this.originalJson = originalJson;
			this.signature = signature;
			this.publicKey = publicKey;
		}
	}

	public void Connect(Receipt receipt) {
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("platform", receipt.platform);
		param.Add("receipt", receipt.receipt);
		param.Add("sandbox", receipt.sandbox);
		param.Add("originalJson", receipt.originalJson);
		param.Add("signature", receipt.signature);
		param.Add("publicKey", receipt.publicKey);
		Send(param);
	}
}
