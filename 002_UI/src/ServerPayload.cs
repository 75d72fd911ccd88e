/*
 * Serializable shapes of the server's JSON. A response wraps the command and a typed payload, and
 * every payload carries the success flag that the handler checks. ServerDataQueue holds pending
 * level results keyed by name, plus the wallet.
 */
using System.Collections.Generic;

[System.Serializable]
public class ServerResponse<T> where T : BaseServerPayload {
	public string cmd;
	public T payload = default(T);
}

[System.Serializable]
public class BaseServerPayload {
	public bool		success;
}

[System.Serializable]
public class ServerUserDataPayload : BaseServerPayload {
	public string		userid;
	public string		pass;
	public List<ServerDataLevel> levels;
	public PlayerWallet wallet;
}

[System.Serializable]
public class ServerReceiptValidationPayload : BaseServerPayload {
	public bool iap_success;
}

[System.Serializable]
public class ServerDatePayload : BaseServerPayload {
	public string	time;
}

[System.Serializable]
public class ServerDataQueue {
	public Dictionary<string, ServerDataLevel>	levels;
	public PlayerWallet wallet;

	public ServerDataQueue() {
		levels = new Dictionary<string, ServerDataLevel>();
	}

	public bool HasDataToSend() {
		// E.g. an empty levels map and a null wallet give false, and SendData returns without
		// sending.
		return (levels.Count > 0 || wallet != null);
	}
}

[System.Serializable]
public class ServerDataLevel {
	public int	level;
	public int	stars;
	public int	ink_pct;
	public int	bonus;

	/// <summary>
	/// With no parameterless constructor, Json.NET builds instances through this one, matching JSON
	/// names to parameter names.
	/// </summary>
	public ServerDataLevel(int level, int stars, int ink_pct, int bonus) {
		this.level = level;
		this.stars = stars;
		this.ink_pct = ink_pct;
		this.bonus = bonus;
	}
}
