using System.Collections.Generic;

/// <summary>
/// Base of the web-request descriptors: ShopManager posts the parameters to the server as
/// {"params": json} and reads the answer.
/// </summary>
public class Base {

	protected void Send(Dictionary<string, object> param) {
		ShopManager.Instance.WebConnectProxy(this, param);
	}
}
