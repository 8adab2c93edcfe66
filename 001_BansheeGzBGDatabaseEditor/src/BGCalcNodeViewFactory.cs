/*
 * Chooses the node view class for a unit. Built-in unit types are tested in order with is-checks,
 * so a unit matching more than one check gets the first matching view. Any other unit goes to a
 * provider registered for its exact runtime type, or falls back to the plain BGCalcNodeView.
 * Providers are discovered on first use through BGUtil.GetAllImplementations, created with their
 * parameterless constructors, and cached in a static dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public static class BGCalcNodeViewFactory
	{

		public interface BGCalcNodeViewProvider
		{
			Type Type { get; }
			BGCalcNodeView Create(BGCalcGraphView graph, BGCalcUnitI unit);
		}

		/// <summary>
		/// Filled once and then reused, even if it ends up empty.
		/// </summary>
		private static Dictionary<Type, BGCalcNodeViewProvider> customNodes;
		
		private static Dictionary<Type, BGCalcNodeViewProvider> CustomNodes
		{
			get
			{
				if (customNodes!=null) return customNodes;

				customNodes = new Dictionary<Type, BGCalcNodeViewProvider>();
				List<Type> allImplementations = BGUtil.GetAllImplementations(typeof(BGCalcNodeViewProvider));
				if (allImplementations != null && allImplementations.Count>0)
				{
					foreach (Type type in allImplementations)
					{
						try
						{
							BGCalcNodeViewProvider nodeProduct = Activator.CreateInstance(type) as BGCalcNodeViewProvider;
							// A later provider with the same Type replaces an earlier one. An
							// exception while creating or registering a provider is logged and
							// that type is skipped.
							customNodes[nodeProduct.Type] = nodeProduct;
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
					}
				}
				return customNodes;
			}
		}


		public static BGCalcNodeView Create(BGCalcGraphView graph, BGCalcUnitI unit)
		{
			if (unit is BGCalcUnitGraphStart)
			{
				return new BGCalcNodeViewStart(graph, (BGCalcUnitGraphStart) unit);
			}
			if (unit is BGCalcUnitLiteral)
			{
				return new BGCalcNodeViewLiteral(graph, (BGCalcUnitLiteral) unit);
			}
			if (unit is BGCalcUnitDbGet)
			{
				// Get and set units both become row-based views; the last argument is the input
				// index where the replacement source port is inserted, 1 for get and 2 for set.
				return new BGCalcNodeViewRowBased(graph, (BGCalcUnitDbRowBasedA) unit, 1);
			}
			if (unit is BGCalcUnitDbSet)
			{
				return new BGCalcNodeViewRowBased(graph, (BGCalcUnitDbRowBasedA) unit, 2);
			}
			if (unit is BGCalcUnitWithInPortsCount)
			{
				return new BGCalcNodeViewWithInPortsCount(graph, (BGCalcUnitWithInPortsCount) unit);
			}
			if (unit is BGCalcUnitGetMeta)
			{
				return new BGCalcNodeViewSourceBased(graph, (BGCalcUnitGetMeta) unit);
			}
			if (unit is BGCalcUnitGetField)
			{
				return new BGCalcNodeViewSourceBased(graph, (BGCalcUnitGetField) unit);
			}
			if (unit is BGCalcUnitGetEntity)
			{
				return new BGCalcNodeViewSourceBased(graph, (BGCalcUnitGetEntity) unit);
			}
			if (unit is BGCalcUnitEnumLiteral)
			{
				return new BGCalcNodeViewEnumLiteral(graph, ((BGCalcUnitEnumLiteral) unit));
			}
			if (unit is BGCalcUnitCallCalculated)
			{
				return new BGCalcNodeViewCallCalculated(graph, ((BGCalcUnitCallCalculated) unit));
			}

			BGCalcNodeViewProvider provider;
			// The lookup uses the exact runtime type, so a subclass of a registered type falls
			// through to the default view.
			return CustomNodes.TryGetValue(unit.GetType(), out provider) ? provider.Create(graph, unit) : new BGCalcNodeView(graph, unit);
		}
	}
}
