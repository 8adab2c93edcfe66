/*
 * Detects a click inside a rect during editor GUI events. A right-button press fires the callback
 * at once. Any other press records the entity id, field id and time. A matching release fires the
 * callback only if it is not a right-button release, comes within MaxPeriod seconds and lands on
 * the same entity and field. The pending press is static, so all callers share it.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public static class BGAssetMouseClickDetector
	{
		private const double MaxPeriod = 3;

		/// <summary>
		/// -1 when no press is pending.
		/// </summary>
		private static double mouseDownTime = -1;
		private static BGId entityId;
		private static BGId fieldId;

		public static void Process(Rect rect, BGEntity entity, BGField field, System.Action onMouseClick)
		{
			Event eventCurrent = Event.current;

			bool down = eventCurrent.type == EventType.MouseDown;
			bool up = eventCurrent.type == EventType.MouseUp;
			if( (!down && !up)) return;

			if (!rect.Contains(eventCurrent.mousePosition))
			{
				return;
			}

			//start timer
			if (down)
			{
				if (eventCurrent.button == 1)
				{
					onMouseClick();
				}
				else
				{
					entityId = entity.Id;
					fieldId = field.Id;
					mouseDownTime = EditorApplication.timeSinceStartup;
				}
			}
			else
			{
				if (eventCurrent.button == 1 || mouseDownTime < 0) return;
				if ((EditorApplication.timeSinceStartup - mouseDownTime) > MaxPeriod) return;
				if (entityId != entity.Id || fieldId != field.Id) return;
				
				// Clearing the time makes a later release without a new press do nothing.
				mouseDownTime = -1;
				onMouseClick();			
			}
		}
	}
}
