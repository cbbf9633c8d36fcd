using UnityEngine;

/// <summary>
/// The online session, kept across scenes: whether an online battle is going on and which side left
/// it, and leaving the session.
/// </summary>
public class ELVONEXNetController : MonoBehaviour
{
	private static ELVONEXNetController m_Instance;

	[HideInInspector]
	public bool IAbandoned = false;
	[HideInInspector]
	public bool OpponentAbandoned = false;

	public static ELVONEXNetController Get()
	{
		if (m_Instance == null)
		{
			m_Instance = FindObjectOfType<ELVONEXNetController>();
		}
		return m_Instance;
	}

	void Awake()
	{
		if (m_Instance && m_Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		m_Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// True while connected in a room with the opponent and neither side has left the battle.
	/// </summary>
	public bool IsDuringOnlineBattle()
	{
		return !PhotonNetwork.offlineMode && PhotonNetwork.connected && PhotonNetwork.room != null &&
			PhotonNetwork.room.playerCount >= 2 && !IAbandoned && !OpponentAbandoned;
	}

	/// <summary>
	/// Leaves the room and the server; the next session starts with clean abandon flags.
	/// </summary>
	public void Disconnect()
	{
		IAbandoned = false;
		OpponentAbandoned = false;
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
	}
}
