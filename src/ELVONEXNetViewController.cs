/*
 * Each RPC method turns the opponent's message into a change on the local copy of the battle. It
 * resolves squads and items by net id, tiles by grid index and prefabs by NameID. When a needed
 * target is missing, the method makes no change, apart from a logged error in some cases. Squad HP
 * is brought to the sender's value through SetSquadHP, which rebuilds the people and then kills
 * the surplus. The session RPCs only fill fields, such as the opponent's record, its load state
 * and the proposed start time, which are read later through the public members.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the network object (the Resources prefab "NetController", with a PhotonView) and
/// receives every RPC that the opponent's ELVONEXNetArmyController sends, applying each to the
/// local game. Squads and items are found by their net ids, tiles by their grid indices.
/// </summary>
public class ELVONEXNetViewController : MonoBehaviour
{
	private static ELVONEXNetViewController m_Instance;

	/// <summary>
	/// Set only by OnOpponentLoaded; nothing in this class resets it.
	/// </summary>
	bool OpponentAlreadyLoaded = false;
	double TimeOfGameStart = 0;

	[HideInInspector]
	public string OpponentName = string.Empty;
	[HideInInspector]
	public int OpponentWins = 0;
	[HideInInspector]
	public int OpponentLoses = 0;
	[HideInInspector]
	public int OpponentEscapes = 0;
	[HideInInspector]
	public bool OpponentReadyToSummary = false;

	/// <summary>
	/// Falls back to a scene search when asked before Awake has run, or after the instance was
	/// destroyed.
	/// </summary>
	public static ELVONEXNetViewController Get()
	{
		if (m_Instance == null)
		{
			m_Instance = FindObjectOfType<ELVONEXNetViewController>();
		}
		return m_Instance;
	}

	void Awake()
	{
		m_Instance = this;
	}

	public bool GetOpponentAlreadyLoaded()
	{
		return OpponentAlreadyLoaded;
	}

	/// <summary>
	/// The start time the opponent proposed, on the shared Photon clock.
	/// </summary>
	public double GetTimeOfGameStart()
	{
		return TimeOfGameStart;
	}

	public ELVONEXSquadController GetSquadByNetId(int netId)
	{
		if (ELVONEXWorldController.Get())
		{
			foreach (ELVONEXSquadController squad in ELVONEXWorldController.Get().AllSquads)
			{
				// Killed squads are skipped, so a dead squad still in AllSquads cannot take an RPC
				// meant for a live one with the same id. The first live match wins.
				if (squad && !squad.IsKilled && squad.NetID == netId)
				{
					return squad;
				}
			}
		}
		return null;
	}

	ELVONEXItem GetItemByNetId(int netId)
	{
		if (ELVONEXWorldController.Get())
		{
			foreach (ELVONEXItem item in ELVONEXWorldController.Get().AllItems)
			{
				// Unlike squads, items are matched without a killed check. The first item with the
				// id wins, and null means the RPC is dropped.
				if (item && item.NetID == netId)
				{
					return item;
				}
			}
		}
		return null;
	}

	ELVONEXTileController GetTile(int x, int y)
	{
		return ELVONEXWorldController.Get() ? ELVONEXWorldController.Get().GetTileAtIndex(x, y) : null;
	}

	/// <summary>
	/// The object sent by name: a shop NameID, or the NameID of the item on a shop prefab.
	/// </summary>
	GameObject FindObjectPrefab(string nameID)
	{
		if (ELVONEXShopController.Get())
		{
			foreach (ELVONEXShopItem shopItem in ELVONEXShopController.Get().AllShopItems)
			{
				if (!shopItem || !shopItem.ObjectPrefab)
				{
					continue;
				}
				ELVONEXItem item = shopItem.ObjectPrefab.GetComponent<ELVONEXItem>();
				// Either name matches, and AllShopItems order decides between two matching
				// entries. No match logs an error and returns null, so the calling RPC places
				// nothing.
				if (shopItem.NameID == nameID || (item && item.NameID == nameID))
				{
					return shopItem.ObjectPrefab;
				}
			}
		}
		Debug.LogError("No prefab for " + nameID);
		return null;
	}

	/// <summary>
	/// Gives the squad whole people for hp and takes the rest off the last one, so its HP total is
	/// exactly hp; nothing left kills it.
	/// </summary>
	void SetSquadHP(ELVONEXSquadController squad, float hp)
	{
		float total = squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
		// Within 0.0001 of the target nothing is rebuilt, so repeated syncs of an unchanged squad
		// do nothing.
		if (Mathf.Abs(total - hp) < 0.0001f)
		{
			return;
		}
		// Zero or less, within the same tolerance, kills the squad instead of building an empty
		// one.
		if (hp <= 0.0001f)
		{
			squad.Kill();
			return;
		}
		float fracture = ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture;
		// The count rounds up so the squad starts at or above hp, and the small subtraction keeps
		// float noise above a whole multiple from adding a person. With a fracture of 1, hp 7.3
		// gives ceil(7.2999) = 8 people, and 8.00001 gives 8, not 9.
		squad.IniPersonsByCount(Mathf.CeilToInt(hp / fracture - 0.0001f));
		// The surplus is measured after the rebuild, from whatever HP the new people carry. It is
		// killed with zero force and canKillDuringMove true, so a walking squad is trimmed too.
		squad.KillPeople(squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue - hp, 0f, false, true, Vector3.zero);
	}

	///////////////////////////////////////////////////////////
	// SESSION
	///////////////////////////////////////////////////////////

	[PunRPC]
	void OnOpponentLoaded(double timeOfGameStart)
	{
		// Both values are kept for reading through GetOpponentAlreadyLoaded and
		// GetTimeOfGameStart.
		OpponentAlreadyLoaded = true;
		TimeOfGameStart = timeOfGameStart;
	}

	[PunRPC]
	void OnNetChatButton(string message)
	{
		Debug.Log("Opponent: " + message);
	}

	[PunRPC]
	void OnOpponentDescription(string playerName, int wins, int loses, int escapes)
	{
		// These are only stored and logged here; readers use the public fields.
		OpponentName = playerName;
		OpponentWins = wins;
		OpponentLoses = loses;
		OpponentEscapes = escapes;
		Debug.Log("Opponent " + playerName + " wins: " + wins + " loses: " + loses + " escapes: " + escapes);
	}

	/// <summary>
	/// The opponent left the battle: it ends as this side's win, and the escape counted before the
	/// battle becomes a win.
	/// </summary>
	[PunRPC]
	void OnOpponentAbandoned()
	{
		ELVONEXWorldController world = ELVONEXWorldController.Get();
		// A battle that is already finished keeps its result; only the abandon flag below is still
		// set.
		if (world && !world.FinishedGame)
		{
			world.FinishedGame = true;
			// The leading player decides which win is recorded: PLAYER2 leading gives PLAYER2WINS,
			// and any other answer gives PLAYER1WINS.
			world.GameResult = world.GetLeadingPlayer() == ELVONEX_PLAYER.PLAYER2 ? ELVONEX_GAMERESULTTYPE.PLAYER2WINS : ELVONEX_GAMERESULTTYPE.PLAYER1WINS;
			if (world.BattleState != null)
			{
				world.BattleState.SetWon();
			}
			if (ELVONEXGameStateController.Get())
			{
				ELVONEXGameStateController.Get().WasUpdateStatisticsAfterBattle = true;
				ELVONEXGameStateController.Get().UpdateScoreAfterOpponentAbandoned();
			}
			if (ELVONEXIngameUI.Get())
			{
				ELVONEXIngameUI.Get().ShowEndSplash(true);
			}
		}
		if (ELVONEXNetController.Get())
		{
			// This is set even when the game was already finished, and it makes
			// IsDuringOnlineBattle return false.
			ELVONEXNetController.Get().OpponentAbandoned = true;
		}
	}

	/// <summary>
	/// Asks the player whether to play the opponent's proposed rematch; yes accepts it.
	/// </summary>
	[PunRPC]
	void OnRequestRematch(bool onRandomScene, string battleName)
	{
		// Only a yes calls back; declining sends nothing from this method.
		ELVONEXGenericMessageBox.Show(string.Empty, I2.Loc.ScriptLocalization.Get("GUI/multi_rematch_question"),
			ELVONEXGenericMessageBox.ButtonsConfigEnum.YES_NO, string.Empty, null,
			delegate
			{
				if (ELVONEXNetArmyController.Get())
				{
					ELVONEXNetArmyController.Get().OnAcceptRematch(onRandomScene, battleName);
				}
			});
	}

	/// <summary>
	/// The opponent accepted this side's rematch: the battle is loaded again on the same connection.
	/// </summary>
	[PunRPC]
	void OnAcceptRematch(bool onRandomScene, string battleName)
	{
		if (ELVONEXNetArmyController.Get())
		{
			// CanDisconnect is cleared before the load starts. Without a loading screen, the scene
			// loads at once with Application.LoadLevel.
			ELVONEXNetArmyController.Get().CanDisconnect = false;
		}
		if (ELVONEXLoadingScreenUI.Get())
		{
			ELVONEXLoadingScreenUI.Get().FateToScene(battleName, false);
		}
		else
		{
			Application.LoadLevel(battleName);
		}
	}

	[PunRPC]
	void OnSetupPhaseOpponentIsReady()
	{
		if (ELVONEXMainSetupPhaseController.Get())
		{
			ELVONEXMainSetupPhaseController.Get().SetupPhaseOpponentIsReady();
		}
	}

	[PunRPC]
	void OnReadyToSummary()
	{
		OpponentReadyToSummary = true;
		// Slows play to a quarter while the summary is awaited; a paused game at timeScale 0 stays
		// paused.
		if (Time.timeScale > 0.0f)
		{
			Time.timeScale = 0.25f;
		}
	}

	///////////////////////////////////////////////////////////
	// SQUADS
	///////////////////////////////////////////////////////////

	/// <summary>
	/// The opponent already checked the move, so the shared-tile check is skipped here; a part that
	/// splits off takes the net id the opponent gave it.
	/// </summary>
	[PunRPC]
	void MoveSquad(int sourceNetID, int destNetID, Vector3 to, float amount)
	{
		ELVONEXSquadController squad = GetSquadByNetId(sourceNetID);
		if (!squad)
		{
			return;
		}
		// When the whole squad moves, StartMovement returns the same squad, which keeps its id. A
		// null result changes nothing.
		ELVONEXSquadController moved = squad.StartMovement(to, amount, true);
		if (moved && moved != squad)
		{
			moved.NetID = destNetID;
		}
	}

	[PunRPC]
	void TryMoveSquad(int sourceNetID, Vector3 to, float amount)
	{
		ELVONEXSquadController squad = GetSquadByNetId(sourceNetID);
		if (squad)
		{
			// Called without the true flag, so the local move checks apply, unlike in MoveSquad.
			squad.StartMovement(to, amount);
		}
	}

	[PunRPC]
	void KillPeople(int sourceSquadNetID, float amount, float killForce, bool fromCombat)
	{
		ELVONEXSquadController squad = GetSquadByNetId(sourceSquadNetID);
		if (squad)
		{
			// This form always passes canKillDuringMove false and no hit direction;
			// KillPeopleComplex carries both.
			squad.KillPeople(amount, killForce, fromCombat, false, Vector3.zero);
		}
	}

	[PunRPC]
	void PleaseKillPeople(int sourceSquadNetID, float amount, float killForce, bool fromCombat)
	{
		// The request form runs the same local kill as KillPeople.
		KillPeople(sourceSquadNetID, amount, killForce, fromCombat);
	}

	[PunRPC]
	void KillPeopleComplex(int sourceSquadNetID, float amount, float killForce, bool fromCombat, bool canKillDuringMove, float fromSideX, float fromSideY, bool byBossHit)
	{
		ELVONEXSquadController squad = GetSquadByNetId(sourceSquadNetID);
		if (squad)
		{
			// The hit direction arrives as two floats and is rebuilt with z = 0.
			squad.KillPeople(amount, killForce, fromCombat, canKillDuringMove, new Vector3(fromSideX, fromSideY, 0f));
		}
	}

	[PunRPC]
	void PleaseKillPeopleComplex(int sourceSquadNetID, float amount, float killForce, bool fromCombat, bool canKillDuringMove, float fromSideX, float fromSideY, bool byBossHit)
	{
		KillPeopleComplex(sourceSquadNetID, amount, killForce, fromCombat, canKillDuringMove, fromSideX, fromSideY, byBossHit);
	}

	[PunRPC]
	void RoundSquadHP(int squadNetID)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		if (squad)
		{
			squad.RoundHP();
		}
	}

	[PunRPC]
	void JoinSquad(int sourceNetID, int destNetID)
	{
		ELVONEXSquadController source = GetSquadByNetId(sourceNetID);
		ELVONEXSquadController dest = GetSquadByNetId(destNetID);
		// The source != dest guard keeps a squad from absorbing itself and then being killed. The
		// destination's HP becomes both sums added, so 6 and 4 give 10, before the source is
		// removed.
		if (source && dest && source != dest)
		{
			SetSquadHP(dest, dest.PeopleHPSumValue + dest.InactivePeopleHPSumValue + source.PeopleHPSumValue + source.InactivePeopleHPSumValue);
			source.Kill();
		}
	}

	[PunRPC]
	void SetSquadPosition(int squadNetID, int x, int y)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		ELVONEXTileController tile = GetTile(x, y);
		if (squad && tile)
		{
			// Nothing moves unless both the squad and the tile are found.
			squad.SetPosition(tile);
		}
	}

	[PunRPC]
	void TakeOverBoss(int bossNetID, int player)
	{
		ELVONEXSquadController boss = GetSquadByNetId(bossNetID);
		if (boss)
		{
			// The player arrives as an int and is cast to ELVONEX_PLAYER.
			boss.SetPlayer((ELVONEX_PLAYER)player);
		}
	}

	[PunRPC]
	void SetBossExhausted(int bossNetID, bool exhausted, bool withSFX)
	{
		ELVONEXSquadController boss = GetSquadByNetId(bossNetID);
		// Only squads with a ThisDragon part can be exhausted; others ignore this RPC.
		if (boss && boss.ThisDragon)
		{
			boss.ThisDragon.SetIsExhausted(exhausted, withSFX);
		}
	}

	/// <summary>
	/// Brings a squad in line with the opponent's copy: side, tile (unless it is walking) and HP.
	/// </summary>
	[PunRPC]
	void SynchronizeSquad(int squadNetID, string squadType, int player, float hp, int x, int y)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		ELVONEXTileController tile = GetTile(x, y);
		if (!squad || !tile)
		{
			Debug.LogError("SynchronizeSquad: no squad " + squadNetID + " (" + squadType + ")");
			return;
		}
		// Side, then tile, then HP are applied. Each step runs only when it differs, and HP is
		// compared through SetSquadHP's tolerance.
		if (squad.Player != (ELVONEX_PLAYER)player)
		{
			squad.SetPlayer((ELVONEX_PLAYER)player);
		}
		// A walking squad keeps its tile, so the sync does not teleport it mid-move, but its HP is
		// still set.
		if (squad.SquadTile != tile && !squad.IsDuringMovement)
		{
			squad.SetPosition(tile);
		}
		SetSquadHP(squad, hp);
	}

	/// <summary>
	/// ids: the opponent's live squads, comma-separated; every other squad here is removed.
	/// </summary>
	[PunRPC]
	void RemoveNotListedSquads(string ids)
	{
		if (!ELVONEXWorldController.Get())
		{
			return;
		}
		// Ids are compared as strings. "3,7" keeps squads 3 and 7 and kills every other live
		// squad. An empty string splits into one empty entry that matches no id, so every live
		// squad is killed.
		List<string> listed = new List<string>(ids.Split(','));
		// Iterates a copy, so the loop is unaffected if killing a squad changes AllSquads.
		foreach (ELVONEXSquadController squad in ELVONEXWorldController.Get().AllSquads.ToArray())
		{
			if (squad && !squad.IsKilled && !listed.Contains(squad.NetID.ToString()))
			{
				squad.Kill();
			}
		}
	}

	///////////////////////////////////////////////////////////
	// DISTANT ATTACKS
	///////////////////////////////////////////////////////////

	/// <summary>
	/// The opponent's decided attack is played here as a forced attack on the same target.
	/// </summary>
	[PunRPC]
	void OnDistantAttackStart(int attackerNetID, int targetNetID)
	{
		ELVONEXSquadController attacker = GetSquadByNetId(attackerNetID);
		ELVONEXSquadController target = GetSquadByNetId(targetNetID);
		// An attacker without active distant attacks, or an unknown target, drops the RPC.
		ELVONEXSquadDistantAttacks attacks = attacker ? attacker.GetActiveDistantAttacks() : null;
		if (attacks && target)
		{
			attacks.StartForcedAttacking(target);
		}
	}

	[PunRPC]
	void OnDistantAttackStop(int attackerNetID)
	{
		ELVONEXSquadController attacker = GetSquadByNetId(attackerNetID);
		ELVONEXSquadDistantAttacks attacks = attacker ? attacker.GetActiveDistantAttacks() : null;
		if (attacks)
		{
			attacks.StopForcedAttacking();
		}
	}

	[PunRPC]
	void OnDistantAttackBounceStart(int shootingNetID, int sourceNetID, int targetNetID)
	{
		ELVONEXSquadController shooting = GetSquadByNetId(shootingNetID);
		ELVONEXSquadController source = GetSquadByNetId(sourceNetID);
		ELVONEXSquadController target = GetSquadByNetId(targetNetID);
		ELVONEXSquadDistantAttacks attacks = shooting ? shooting.GetActiveDistantAttacks() : null;
		if (!attacks || !target)
		{
			return;
		}
		// The previous attacks are linked only when the source is found, and the bounce flag is
		// set before the attack starts.
		ELVONEXSquadDistantAttacks sourceAttacks = source ? source.GetActiveDistantAttacks() : null;
		if (sourceAttacks)
		{
			attacks.SetPreviousDistantAttacks(sourceAttacks);
		}
		attacks.SetThisIsBounceAttack(true);
		attacks.StartForcedAttacking(target);
	}

	[PunRPC]
	void OnDistantAttackBounceStop(int shootingNetID)
	{
		ELVONEXSquadController shooting = GetSquadByNetId(shootingNetID);
		ELVONEXSquadDistantAttacks attacks = shooting ? shooting.GetActiveDistantAttacks() : null;
		if (attacks)
		{
			attacks.StopForcedAttacking();
			// The flag is cleared after stopping, the reverse of the order in
			// OnDistantAttackBounceStart.
			attacks.SetThisIsBounceAttack(false);
		}
	}

	///////////////////////////////////////////////////////////
	// TILES, BUILDINGS AND RESOURCES
	///////////////////////////////////////////////////////////

	[PunRPC]
	void ChangeTilePlayer(int x, int y, ELVONEX_PLAYER player)
	{
		ELVONEXTileController tile = GetTile(x, y);
		if (tile)
		{
			// The owner is set directly, with no morph and no check.
			tile.Player = player;
		}
	}

	/// <summary>
	/// The squad converts the tile (x, y) with its building.
	/// </summary>
	[PunRPC]
	void MorphSquad(int squadNetID, int x, int y)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		ELVONEXTileController tile = GetTile(x, y);
		if (squad && tile)
		{
			// Sets the same two fields as StartBuilding, but on the given tile rather than the
			// squad's own.
			tile.LastMorphingSquad = squad;
			tile.DuringMorph = true;
		}
	}

	/// <summary>
	/// The building on tile (x, y) adds peopleCount people to the squad.
	/// </summary>
	[PunRPC]
	void SpawnPeople(int squadNetID, int x, int y, float peopleCount)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		if (squad)
		{
			// Each person adds DefaultHPFracture HP: with a fracture of 1, 3 people on a squad of
			// 10 HP make 13.
			SetSquadHP(squad, squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue + peopleCount * ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture);
		}
	}

	[PunRPC]
	void FinishBuilding(int squadNetID, int x, int y)
	{
		ELVONEXTileController tile = GetTile(x, y);
		if (!tile)
		{
			return;
		}
		if (tile.BuildingOnTile)
		{
			tile.BuildingOnTile.Incomplete = false;
		}
		// Progress and the morph flag are reset even when the tile has no building.
		tile.MorphProgress = 0f;
		tile.DuringMorph = false;
	}

	[PunRPC]
	void StartBuilding(int squadNetID)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		if (squad && squad.SquadTile)
		{
			squad.SquadTile.LastMorphingSquad = squad;
			squad.SquadTile.DuringMorph = true;
		}
	}

	[PunRPC]
	void StopBuilding(int squadNetID)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		// Only the squad that last started morphing the tile can stop it, so a stop from another
		// squad leaves the morph running.
		if (squad && squad.SquadTile && squad.SquadTile.LastMorphingSquad == squad)
		{
			squad.SquadTile.DuringMorph = false;
		}
	}

	[PunRPC]
	void ExtractResource(int x, int y, float quantity)
	{
		ELVONEXTileController tile = GetTile(x, y);
		if (tile && tile.ResourceOnTile)
		{
			// Floored at zero, so 2 left minus 5 extracted leaves 0.
			tile.ResourceOnTile.Quantity = Mathf.Max(0f, tile.ResourceOnTile.Quantity - quantity);
		}
	}

	[PunRPC]
	void UpdateResourceQuantity(int x, int y, float quantity)
	{
		ELVONEXTileController tile = GetTile(x, y);
		if (tile && tile.ResourceOnTile)
		{
			// Sets the absolute amount, unlike the subtraction in ExtractResource.
			tile.ResourceOnTile.Quantity = quantity;
		}
	}

	///////////////////////////////////////////////////////////
	// ITEMS
	///////////////////////////////////////////////////////////

	/// <summary>
	/// Places the opponent's item on tile (x, y) with the net ids it gave the item and, for a
	/// dummy, its decoy squad.
	/// </summary>
	[PunRPC]
	void UseItem(string itemName, int x, int y, ELVONEX_PLAYER destPlayer, Vector3 startPos, int newNetID, int dummySquadNetId)
	{
		ELVONEXTileController tile = GetTile(x, y);
		GameObject prefab = FindObjectPrefab(itemName);
		if (!tile || !prefab)
		{
			return;
		}
		// Placed at the tile's position; startPos is stored on the item as sent.
		GameObject placed = Instantiate(prefab, tile.transform.position, Quaternion.identity) as GameObject;
		ELVONEXItem item = placed.GetComponent<ELVONEXItem>();
		if (item)
		{
			item.OwnerPlayer = destPlayer;
			item.NetID = newNetID;
			item.StartPos = startPos;
			// A dummySquadNetId below zero means no decoy id was sent, so the decoy keeps its own.
			if (item.HelperDummy && item.HelperDummy.MySquad && dummySquadNetId >= 0)
			{
				item.HelperDummy.MySquad.NetID = dummySquadNetId;
			}
		}
	}

	/// <summary>
	/// Shared by the three destroy RPCs; an unknown id destroys nothing.
	/// </summary>
	void DestroyItemByNetId(int itemId)
	{
		ELVONEXItem item = GetItemByNetId(itemId);
		if (item)
		{
			Destroy(item.gameObject);
		}
	}

	[PunRPC]
	void DestroyItem(int itemId)
	{
		DestroyItemByNetId(itemId);
	}

	[PunRPC]
	void DestroyDummyItem(int itemId)
	{
		DestroyItemByNetId(itemId);
	}

	[PunRPC]
	void DestroySmokescreenItem(int itemId)
	{
		DestroyItemByNetId(itemId);
	}

	[PunRPC]
	void TakeLifeInDummyItem(float amount, int itemId)
	{
		ELVONEXItem item = GetItemByNetId(itemId);
		if (item && item.HelperDummy && item.HelperDummy.MySquad)
		{
			// The amount is also used as the kill force, and the kill may happen while the squad
			// moves.
			item.HelperDummy.MySquad.KillPeople(amount, amount, false, true, Vector3.zero);
		}
	}

	[PunRPC]
	void UpdateDummyItemState(float operatingCounter, float hp_qunatity, float morphingSpeedPerSingleItem, float enemyDefenseDivider, int itemId)
	{
		ELVONEXItem item = GetItemByNetId(itemId);
		if (!item || !item.HelperDummy)
		{
			return;
		}
		// The counter is set even when the item has no decoy squad; the squad values and its HP
		// follow only when the squad exists.
		item.HelperDummy.OperatingCounter = operatingCounter;
		ELVONEXSquadController squad = item.HelperDummy.MySquad;
		if (squad)
		{
			squad.RealTileMorphingSpeed = morphingSpeedPerSingleItem;
			squad.DefenseAgainstDistantAttack = enemyDefenseDivider;
			SetSquadHP(squad, hp_qunatity);
		}
	}

	[PunRPC]
	void BeginDetonateLandmineItem(float timeOffset, int itemId)
	{
		ELVONEXItem item = GetItemByNetId(itemId);
		if (item && item.HelperLandmine)
		{
			// timeOffset is the fuse delay. A fuse that is already burning is left as it is, and a
			// negative offset fires on the next update.
			item.HelperLandmine.BeginDetonate(timeOffset);
		}
	}

	[PunRPC]
	void DetonateLandmineItem(int itemId)
	{
		ELVONEXItem item = GetItemByNetId(itemId);
		if (item && item.HelperLandmine)
		{
			// Explodes at once, whether or not a fuse was lit.
			item.HelperLandmine.Detonate();
		}
	}

	///////////////////////////////////////////////////////////
	// PORTALS
	///////////////////////////////////////////////////////////

	/// <summary>
	/// The master sends this side's squad through the portal itemId to tile (x, y).
	/// </summary>
	[PunRPC]
	void TeleportSquad(int squadNetID, int x, int y, int pairColorId, int itemId, bool forceReposition)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		ELVONEXTileController tile = GetTile(x, y);
		ELVONEXItem item = GetItemByNetId(itemId);
		if (squad && tile && item && item.HelperPortal)
		{
			// The tile's position is passed as the destination, and all four targets must be
			// found.
			ELVONEXPortalItemController.NetTeleportSquad(squad, tile.transform.position, pairColorId, item.HelperPortal, forceReposition);
		}
	}

	[PunRPC]
	void FinalizeTeleporting(int squadNetID, int x, int y, Vector3 flagOffset, int colorID)
	{
		ELVONEXSquadController squad = GetSquadByNetId(squadNetID);
		ELVONEXTileController tile = GetTile(x, y);
		if (!squad || !tile)
		{
			return;
		}
		// The squad is put on the tile first, so FinalizeTeleporting runs with it already there.
		if (squad.SquadTile != tile)
		{
			squad.SetPosition(tile);
		}
		ELVONEXSquadController.FinalizeTeleporting(squad, tile, flagOffset, colorID);
	}

	[PunRPC]
	void SetPortalPairColor(int itemId, int pairColorId)
	{
		ELVONEXItem item = GetItemByNetId(itemId);
		if (!item || !item.HelperPortal)
		{
			return;
		}
		// An id outside the colour list is still stored, but no colour slot is marked as taken.
		if (pairColorId >= 0 && pairColorId < ELVONEXPortalItemController.AvailablePairColor.Count)
		{
			ELVONEXPortalItemController.AvailablePairColor[pairColorId] = false;
		}
		item.HelperPortal.CurrentPairColorID = pairColorId;
		item.HelperPortal.UpdatePairColor();
		// The paired portal, if any, gets the same colour so both ends match.
		if (item.HelperPortal.PairedPortal)
		{
			item.HelperPortal.PairedPortal.CurrentPairColorID = pairColorId;
			item.HelperPortal.PairedPortal.UpdatePairColor();
		}
	}

	///////////////////////////////////////////////////////////
	// SETUP PHASE
	///////////////////////////////////////////////////////////

	[PunRPC]
	void SpawnSetupPhaseObject(string objectId, int x, int y, int quantity, ELVONEX_PLAYER destPlayer)
	{
		ELVONEXTileController tile = GetTile(x, y);
		GameObject prefab = FindObjectPrefab(objectId);
		if (tile && prefab)
		{
			// Nothing spawns unless both the tile and the prefab are found; FindObjectPrefab logs
			// the missing name.
			ELVONEXSetupSlotController.SpawnObject(prefab, tile.transform.position, quantity, destPlayer);
		}
	}

	/// <summary>
	/// The opponent's setup squads have all arrived, so both sides now number the same squads.
	/// </summary>
	[PunRPC]
	void PrepareSceneToBattle()
	{
		if (ELVONEXNetArmyController.Get())
		{
			// The numbering is done by IniSquadIDs on the net army controller; nothing happens
			// without one.
			ELVONEXNetArmyController.Get().IniSquadIDs();
		}
	}
}
