using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the per-device input controllers. It owns one input mode per CYEINPUTMODE, filled by the
/// subclass's CreateInputModes, and runs the current mode every frame.
/// </summary>
public abstract class ELVONEXInputController : MonoBehaviour
{
	/// <summary>
	/// Set by the first handler that consumes an Escape or pad Back press; cleared every LateUpdate.
	/// </summary>
	public static bool WasEscape = false;

	private static List<ELVONEXInputController> AllControllers = new List<ELVONEXInputController>();

	public ELVONEX_PLAYER Player = ELVONEX_PLAYER.NONE;

	protected ELVONEXInputMode[] InputModes = new ELVONEXInputMode[(int)CYEINPUTMODE.NONE + 1];
	public ELVONEXInputMode CurrentMode { get; private set; }

	public ELVONEX_PLAYER OwningPlayer { get { return Player; } }

	protected void Awake()
	{
		CreateInputModes();
		AllControllers.Add(this);
	}

	protected void Start()
	{
		foreach(ELVONEXInputMode mode in InputModes)
		{
			if(mode != null)
			{
				mode.AfterInit();
			}
		}

		if(CurrentMode == null)
		{
			EnterMode(ELVONEXWorldController.Get() == null ? CYEINPUTMODE.MAIN_MENU : CYEINPUTMODE.GAME);
		}
	}

	protected void Update()
	{
		if(CurrentMode != null)
		{
			CurrentMode.Update();
		}
	}

	protected void LateUpdate()
	{
		WasEscape = false;

		if(CurrentMode != null)
		{
			CurrentMode.LateUpdate();
		}
	}

	protected abstract void CreateInputModes();

	public ELVONEXInputMode GetInputMode(CYEINPUTMODE mode)
	{
		return InputModes[(int)mode];
	}

	public void EnterMode(CYEINPUTMODE mode)
	{
		if(CurrentMode != null)
		{
			CurrentMode.OnExit();
		}

		CurrentMode = InputModes[(int)mode];

		if(CurrentMode != null)
		{
			CurrentMode.OnEnter();
		}
	}

	public static void EnterModeForAllByPlayer(CYEINPUTMODE mode, ELVONEX_PLAYER player)
	{
		AllControllers.RemoveAll(c => c == null);

		foreach(ELVONEXInputController controller in AllControllers.ToArray())
		{
			if(controller.Player == player)
			{
				controller.EnterMode(mode);
			}
		}
	}
}
