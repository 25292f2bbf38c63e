/*
 * Holds the gameplay modifiers that side quests change, and a per-quest cache of runtime objects.
 * On singleton awake it registers one EventBus binding per modifier event type; each binding
 * overwrites the matching field, and some also refresh the affected objects. On singleton destroy
 * it deregisters the same binding instances. ResetSideQuestEffect puts every field back to its
 * initial value, and other code calls it before applying upgrades.
 */
using System.Collections.Generic;
using Core;
using Core.Dish;
using ObdeVio.TCS.Events;
using RS.Util;
using UnityEngine;

public class SideQuestManager : SingletonSceneMB<SideQuestManager>
{
	/// <summary>
	/// Filled lazily by GetRuntime, so each SideQuest maps to exactly one Runtime.
	/// </summary>
	public Dictionary<SideQuest, SideQuest.Runtime> runtimes = new Dictionary<SideQuest, SideQuest.Runtime>();
	
	public NumberModifier burnTimeMod = new NumberModifier(1);
	public NumberModifier ratSpawnMod = new NumberModifier(1);
	public NumberModifier movementMod = new NumberModifier(1);
	public NumberModifier trayMod = new NumberModifier(1);
	public bool noBonusPatience;
	public bool hidePatience;
	
	/// <summary>
	/// Kept as fields because deregistering needs the same instances that were registered.
	/// </summary>
	private RS.Util.EventBinding<ModifierBurnTimeEvent> _burnTimeModBinding;
	private RS.Util.EventBinding<ModifierMovementSpeedEvent> _moveSpeedBinding;
	private RS.Util.EventBinding<ModifierSpawnRatEvent> _spawnRatBinding;
	private RS.Util.EventBinding<ModifierTrayEvent> _trayModBinding;
	private RS.Util.EventBinding<ModifierNoBonusPatienceEvent> _noBonusPatienceBinding;
	private RS.Util.EventBinding<ModifierHidePatienceEvent> _hidePatienceBinding;

	protected override void SingletonAwakened()
	{
		base.SingletonAwakened();

		_burnTimeModBinding = new RS.Util.EventBinding<ModifierBurnTimeEvent>(
			mod =>
			{
				// Replaces the modifier object instead of changing it; code holding the old
				// reference will not see the update.
				burnTimeMod = (NumberModifier)mod.Modifier;
			}
		);
		_moveSpeedBinding = new RS.Util.EventBinding<ModifierMovementSpeedEvent>(
			mod =>
			{
				movementMod = (NumberModifier)mod.Modifier;
				// Speed is derived when UpdateSpeed runs, so the chef must be told when the
				// modifier changes.
				SingletonMB<Chef>.I.UpdateSpeed();
			}
		);
		_spawnRatBinding = new RS.Util.EventBinding<ModifierSpawnRatEvent>(
			mod =>
			{
				ratSpawnMod = (NumberModifier)mod.Modifier;
			}
		);
		_trayModBinding = new RS.Util.EventBinding<ModifierTrayEvent>(
			mod =>
			{
				trayMod = (NumberModifier)mod.Modifier;
				// Both the tray UI and the tray object resize. EI is used with ?. so a missing
				// instance is skipped.
				SingletonMB<TrayUI>.EI?.UpdateTraySize();
				SingletonMB<Tray>.EI?.UpdateTraySize();
			}
		);
		_noBonusPatienceBinding = new RS.Util.EventBinding<ModifierNoBonusPatienceEvent>(
			mod =>
			{
				noBonusPatience = mod.Value;
			}
		);
		_hidePatienceBinding = new RS.Util.EventBinding<ModifierHidePatienceEvent>(
			mod =>
			{
				hidePatience = mod.Value;
			}
		);

		EventBus<ModifierBurnTimeEvent>.Register(_burnTimeModBinding);
		EventBus<ModifierMovementSpeedEvent>.Register(_moveSpeedBinding);
		EventBus<ModifierSpawnRatEvent>.Register(_spawnRatBinding);
		EventBus<ModifierTrayEvent>.Register(_trayModBinding);
		EventBus<ModifierNoBonusPatienceEvent>.Register(_noBonusPatienceBinding);
		EventBus<ModifierHidePatienceEvent>.Register(_hidePatienceBinding);
	}

	/// <summary>
	/// Restores the same starting values as the field initializers: a new NumberModifier(1) for
	/// each modifier, and false for both flags.
	/// </summary>
	public void ResetSideQuestEffect()
	{
		burnTimeMod = new NumberModifier(1);
		ratSpawnMod = new NumberModifier(1);
		movementMod = new NumberModifier(1);
		trayMod = new NumberModifier(1);
		noBonusPatience = false;
		hidePatience = false;
	}

	protected override void SingletonDestroyed()
	{
		base.SingletonDestroyed();
		
		EventBus<ModifierBurnTimeEvent>.Deregister(_burnTimeModBinding);
		EventBus<ModifierMovementSpeedEvent>.Deregister(_moveSpeedBinding);
		EventBus<ModifierSpawnRatEvent>.Deregister(_spawnRatBinding);
		EventBus<ModifierTrayEvent>.Deregister(_trayModBinding);
		EventBus<ModifierNoBonusPatienceEvent>.Deregister(_noBonusPatienceBinding);
		EventBus<ModifierHidePatienceEvent>.Deregister(_hidePatienceBinding);
	}

	/// <summary>
	/// The first call for a quest creates and stores its Runtime; later calls return that same
	/// instance.
	/// </summary>
	public SideQuest.Runtime GetRuntime(SideQuest sideQuest)
	{
		if (!runtimes.ContainsKey(sideQuest))
		{
			runtimes.Add(sideQuest, new SideQuest.Runtime(sideQuest));
		}

		return runtimes.GetValueOrDefault(sideQuest);
	}
}
