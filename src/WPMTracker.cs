/*
 * Measures words per minute and writes it to a FloatVariable. Word events from ItemPicker and
 * CustomerUI increment one counter, and customer spawn and despawn events keep a list of live
 * groups. Time counts only while some group has its countdown enabled.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Dish;
using UnityAtoms.BaseAtoms;
using UnityEngine;

public class WPMTracker : SingletonSceneMB<WPMTracker>
{
	private int _wordTyped;
	private float _elapsedTime;

	[SerializeField] private FloatVariable wpmVariable;
	
	private List<CustomerGroup> _customerGroups = new List<CustomerGroup>();

	protected override void SingletonAwakened()
	{
		base.SingletonAwakened();
		ItemPicker.WordTyped += ItemPickerOnWordTyped;
		// Both sources feed the same counter, so a word typed in either place counts.
		CustomerUI.WordTyped += ItemPickerOnWordTyped;
		CustomerGroup.OnCustomerSpawned += CustomerSpawned;
		CustomerGroup.OnCustomerDespawned += CustomerDeSpawned;
	}

	protected override void SingletonDestroyed()
	{
		base.SingletonDestroyed();
		ItemPicker.WordTyped -= ItemPickerOnWordTyped;
		CustomerUI.WordTyped -= ItemPickerOnWordTyped;
		CustomerGroup.OnCustomerSpawned -= CustomerSpawned;
		CustomerGroup.OnCustomerDespawned -= CustomerDeSpawned;
	}

	private void CustomerDeSpawned(CustomerGroup customer)
	{
		_customerGroups.Remove(customer);
	}

	private void CustomerSpawned(CustomerGroup customer)
	{
		_customerGroups.Add(customer);
	}

	private void Update()
	{
		// With no customer groups, neither time nor the rate changes.
		if (_customerGroups.Count <= 0) return;
		
		if(_customerGroups.Any(x => x.CountdownEnabled))
		{
			_elapsedTime += Time.deltaTime;
			// Words divided by minutes. For example, 30 words over 90 seconds gives 30 / 1.5 = 20.
			wpmVariable.Value = _wordTyped / (_elapsedTime / 60);
		}
	}

	private void ItemPickerOnWordTyped()
	{
		_wordTyped++;
	}
}
