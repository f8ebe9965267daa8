/*
 * Keeps the player's running salary as a history of scored events. The constructor fills a table
 * that maps each scored SalaryValues member to a signed amount. Update looks up that amount and
 * appends a SalaryItem stamped with the simulation clock and the new running total. It then raises
 * salaryChange through CurrentSalary, and onSalaryLog after that. Save and Load pass the history
 * list and the current total through a SimLoadSave object, so a loaded game resumes with the same
 * list and total.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using SimpleSignals.Vehicles;
using SimpleSignals;
using SimpleSignals.Serialization;

namespace SimpleSignals.GamePlay
{
	/// <summary>
	/// Calculates the salary of the player based on performance.
	/// </summary>
	public class Salary{
		/// <summary>
		/// Fixed amounts equal to the ones FillTable puts in the lookup table; Update reads the
		/// table, not these constants.
		/// </summary>
		public const int RouteSet = 5;
		public const int RouteRevoked = -50;
		public const int RouteRevokedCausingEBrake = -500;
		public const int ThrowingSwitchAfterRequest = 10;
		public const int TrainExitsWrongTrack = -250;
		public const int TrainAcceptedAltTrack = 30;
		public const int AnsweringPhone = 1;
		public const int TrainStoppedAndCalls = -11;
		public const int DirectionNotTurned = -25;
		public const int ApprovedEngWorks = 250;
		public const int RouteSetNormalThruEngWorks = -100;
		public const int TrainCollisionEWorks = -1500;
		public const int TrainCausedIncident = -1500;
		public const int TrainExitingRightTrack = 25;
		public const int TrainStopsAtCorrectPlatform = 5;
		public const int TrainStopsAtCorrectStation = 5;
		public const int TrainStopsOnTime = 15;
		public const int SignalsTooBright = -5;
		public const int SignalsTooDark = -10;
		public const int EngineeringWorksCatenaryMistake = -600;
		public const int PoweringEarthedCatenary = -50;
		public const int RouteSetForUnReadyTrain = -200;
		public const int TrainPassesThroughCorrectStation = 5;

		private Hashtable salaryValueTable;
		private List<SalaryItem> updates;
		private int currentSalary;
		private Simulation.Sim simulation;
		public event SalaryChange salaryChange;
		public event SalaryLog onSalaryLog;

		/// <summary>
		/// Leading zeros are plain decimal in C#, so 045 is 45; these numbers serve only as keys,
		/// never as salary amounts.
		/// </summary>
		public enum SalaryValues{
			RouteSet = 045,
			RouteRevoked = 046,
			AnsweringPhone = 047,
			ApprovedEngWorks = 048,
			DirectionNotTurned = 049,
			RouteRevokedCausingEBrake = 050,
			RouteSetNormalThruEngWorks = 051,
			ThrowingSwitchAfterRequest = 052,
			TrainAcceptedAltTrack = 053,
			TrainCollisionEWorks = 054,
			TrainExitsWrongTrack = 055,
			TrainStoppedAndCalls = 056,
			TrainCausedIncident = 057,
			TrainExitingRightTrack = 058,
			TrainStopsAtCorrectPlatform = 059,
			TrainStopsAtCorrectStation = 063,
			TrainPassesThroughCorrectStation = 11163,
			TrainStopsOnTime = 071,
			EngineeringWorksRefused = 077,
			SignalsTooBright = 078,
			SignalsTooDark = 079,
			EngineeringWorksCatenaryMistake = 081,
			PoweringEarthedCatenary = 082,
			RouteSetForUnReadyTrain = 086,
		}
		public Simulation.Sim Simulation{
			get{ return simulation; }
			set{ simulation = value;}
		}

		/// <summary>
		/// Throws when no update has been recorded yet, because updates.Count-1 is then -1.
		/// </summary>
		public SalaryItem Last{
			get{ return updates[updates.Count-1];}
		}
		public SalaryItem this[int index]{
			get{ return updates[index]; }
		}
		public int Count{
			get{ return updates.Count;}
		}

		/// <summary>
		/// Every assignment, including the one in Load, raises salaryChange with the new total,
		/// even when the value does not change.
		/// </summary>
		public int CurrentSalary{
			get{ return currentSalary; }
			set{
				currentSalary = value;
				if(salaryChange!=null)
					salaryChange(currentSalary);
			}
		}

		public Salary(Simulation.Sim simulation){
			this.simulation = simulation;
			salaryValueTable = new Hashtable();
			updates = new List<SalaryItem>();
			FillTable();
		}

		~Salary(){
			simulation = null;
			salaryValueTable.Clear();
			salaryValueTable = null;
			updates.Clear();
			updates = null;
		}

		/// <summary>
		/// Hashtable.Add throws on a duplicate key, so each member can be listed only once; a
		/// member passed to Update must have an entry here, or the lookup cannot be cast to int.
		/// </summary>
		private void FillTable(){
			// Note: that salary values can be positive or negative
			salaryValueTable.Add(SalaryValues.RouteSet, 5);

			salaryValueTable.Add(SalaryValues.RouteRevoked, -50);

			salaryValueTable.Add(SalaryValues.AnsweringPhone, 1);

			salaryValueTable.Add(SalaryValues.ApprovedEngWorks, 250);

			salaryValueTable.Add(SalaryValues.DirectionNotTurned, -25);

			salaryValueTable.Add(SalaryValues.RouteRevokedCausingEBrake, -500);

			salaryValueTable.Add(SalaryValues.RouteSetNormalThruEngWorks, -100);

			salaryValueTable.Add(SalaryValues.ThrowingSwitchAfterRequest, 10);

			salaryValueTable.Add(SalaryValues.TrainAcceptedAltTrack, 30);

			salaryValueTable.Add(SalaryValues.TrainCollisionEWorks, -1500);

			salaryValueTable.Add(SalaryValues.TrainExitsWrongTrack, -250);

			salaryValueTable.Add(SalaryValues.TrainStoppedAndCalls, -11);

			salaryValueTable.Add(SalaryValues.TrainCausedIncident, -1500);

			salaryValueTable.Add(SalaryValues.TrainExitingRightTrack, 25);

			salaryValueTable.Add(SalaryValues.TrainStopsAtCorrectPlatform, 5);

			salaryValueTable.Add(SalaryValues.TrainStopsAtCorrectStation, 5);

			salaryValueTable.Add(SalaryValues.TrainStopsOnTime, 15);

			salaryValueTable.Add(SalaryValues.SignalsTooBright, -5);

			salaryValueTable.Add(SalaryValues.SignalsTooDark, -10);

			salaryValueTable.Add(SalaryValues.EngineeringWorksCatenaryMistake, -600);

			salaryValueTable.Add(SalaryValues.PoweringEarthedCatenary, -50);

			salaryValueTable.Add(SalaryValues.RouteSetForUnReadyTrain, -200);

			salaryValueTable.Add(SalaryValues.TrainPassesThroughCorrectStation, 5);

		}

		/// <summary>
		/// Requires Simulation and its timer to be set. The item's total is computed before
		/// CurrentSalary changes, so it equals the salary after this update: starting at 100,
		/// RouteRevoked records -50 and 50, and CurrentSalary becomes 50. onSalaryLog runs after
		/// salaryChange and receives the enum member's name.
		/// </summary>
		public void Update(SalaryValues value){
			int amount = (int)salaryValueTable[value];
			updates.Add(new SalaryItem(this.Simulation.timer.Now, value, (int)salaryValueTable[value], CurrentSalary+amount));
			this.CurrentSalary += amount;
			if(onSalaryLog!=null)
				onSalaryLog(value.ToString(), amount);
		}

		/// <summary>
		/// Hands over the live list itself, so updates made after Save also appear in
		/// saveObj.salaryUpdates.
		/// </summary>
		internal void Save(SimLoadSave saveObj){
            saveObj.salaryUpdates = updates;
			saveObj.CurrentSalary = CurrentSalary;
		}

		/// <summary>
		/// Replaces the whole history with the saved list; assigning through CurrentSalary notifies
		/// salaryChange listeners of the restored total.
		/// </summary>
		internal void Load(SimLoadSave saveObj){
			updates = saveObj.salaryUpdates;
			CurrentSalary = saveObj.CurrentSalary;
		}
	}

	/// <summary>
	/// One entry of the salary history: when it happened, why, the signed amount and the salary
	/// total after applying it. It is marked serializable so the history can be saved with the
	/// game.
	/// </summary>
	[Serializable]
	public class SalaryItem{
		private DateTime time;
		private Salary.SalaryValues reason;
		private int amount;
		private int currentTotal;

		public int CurrentTotal{
			get{ return currentTotal; }
			set{ currentTotal = value;}
		}

		public int Amount{
			get{ return amount; }
			set{ amount = value;}
		}

		public Salary.SalaryValues Reason{
			get{ return reason; }
			set{ reason = value; }
		}

		public DateTime Time{
			get{ return time;}
			set{ time = value;}
		}

		public SalaryItem(DateTime time, Salary.SalaryValues reason, int amount, int currentTotal){
			this.time=time;
			this.reason = reason;
			this.amount = amount;
			this.currentTotal = currentTotal;
		}
	}
}
