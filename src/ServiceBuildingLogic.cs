using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A police station, fire department or hospital. While its house stands on screen, the car view
/// may send out the service vehicles of its type.
/// </summary>
public class ServiceBuildingLogic : HouseLogic
{
	public enum ServiceBuildingType
	{
		PoliceStation,
		FireDepartment,
		Hospital
	}

	[SerializeField]
	private ServiceBuildingType type;

	/// <summary>
	/// The service buildings whose houses are on screen.
	/// </summary>
	private static List<ServiceBuildingLogic> present = new List<ServiceBuildingLogic>();

	public override void Initialize(House house)
	{
		base.Initialize(house);
		house.onAppear += OnAppear;
		house.onDissappear += OnDissappear;
	}

	public static bool TypePresentOnScreen(ServiceBuildingType type)
	{
		foreach (ServiceBuildingLogic logic in present)
		{
			if (logic.type == type)
			{
				return true;
			}
		}
		return false;
	}

	void OnAppear(House.AppearanceEvent e)
	{
		if (!present.Contains(this))
		{
			present.Add(this);
		}
	}

	void OnDissappear(House.AppearanceEvent e)
	{
		present.Remove(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		present.Remove(this);
	}
}
