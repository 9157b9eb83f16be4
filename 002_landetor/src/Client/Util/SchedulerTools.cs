/*
 * Time-window checks over UserProgressionData scheduler slots, each bounded by
 * scheduledAvailabilityFrom and scheduledAvailabilityTo. Containment is delegated to
 * SchedulerSlot.InSlot; the other checks compare directly against slot bounds.
 */
using System;
using System.Collections.Generic;
using landetor.UserProgress.Data;

namespace landetor.Client.Util
{
	public static class SchedulerTools
	{
		public static bool IsInSchedulerSlot( DateTime isItWithin, UserProgressionData.SchedulerSlot schedulerSlot )
		{
			return schedulerSlot.InSlot( isItWithin );
		}

		public static bool CanPlayWithinActiveSlot( DateTime startedAt, UserProgressionData.SchedulerSlot activeSchedulerSlot, int openForMinutesminimum )
		{
			// The start may not precede the slot but may fall up to openForMinutesminimum after
			// its end: with the end at 12:00 and 30 minutes, a start at 12:20 gives 11:50, which
			// passes.
			return startedAt >= activeSchedulerSlot.scheduledAvailabilityFrom && startedAt.AddMinutes( -openForMinutesminimum ) <= activeSchedulerSlot.scheduledAvailabilityTo;
		}

		public static UserProgressionData.SchedulerSlot? GetActiveLocationSchedulerSlot( DateTime now, List<UserProgressionData.SchedulerSlot> schedulerSlots )
		{
			for( int i = 0; i < schedulerSlots.Count; i++ )
			{
				UserProgressionData.SchedulerSlot schedulerSlot = schedulerSlots [ i ];
				// Returns the first slot in list order whose end is still ahead, so the result can
				// be a slot that has not begun yet; returns null if every slot has ended or the
				// list is empty.
				if( now < schedulerSlot.scheduledAvailabilityTo )
				{
					return schedulerSlot;
				}
			}
			return null;
		}

		public static bool HasEnoughValidSchedulerSlots( List<UserProgressionData.SchedulerSlot> schedulerSlots, DateTime utcNow )
		{
			if( schedulerSlots == null )
			{
				return false;
			}

			int schedulerSlotAvailableCount = 0;
			for( int i = 0; i < schedulerSlots.Count; i++ )
			{
				if( schedulerSlots[i].scheduledAvailabilityTo > utcNow )
				{
					schedulerSlotAvailableCount++;
				}
			}

			// Need active and scheduled for next slot
			return schedulerSlotAvailableCount >= 2;
		}

		/// <summary>
		/// True only when serverNow lies inside the slot and the last completion is absent or falls
		/// outside that same slot, for example one completed in an earlier slot.
		/// </summary>
		public static bool IsBothInSchedulerSlot( this UserProgressionData.SchedulerSlot? schedulerSlot, DateTime serverNow, DateTime? lastCompletedOn )
		{
			if( schedulerSlot.HasValue && IsInSchedulerSlot( serverNow, schedulerSlot.Value ) )
			{
				if( lastCompletedOn == null )
				{
					return true;
				}
				if( !IsInSchedulerSlot( lastCompletedOn.Value, schedulerSlot.Value )  )
				{
					return true;
				}
			}
			return false;
		}
	}
}
