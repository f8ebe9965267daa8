using System;
using System.Collections.Generic;
using SimpleSignals.Simulation;

namespace SimpleSignals.Vehicles
{
	/// <summary>
	/// [Serializable]
	/// RollingStockList
	/// </summary>
	[Serializable]
	public class RollingStockList
	{
		private List<RollingStock> vehicles;
		/// <summary>
		/// int.MinValue marks the speed as not yet computed; it stays cached even when vehicles are
		/// added later.
		/// </summary>
		private int maxTechAllowed=int.MinValue;
        /// <summary>
        /// Zero marks the weight as not computed, so a train weighing zero is recalculated on every
        /// read.
        /// </summary>
        private int weight=0;
        /// <summary>
        /// -1 marks the length as not computed; Add and Split do not reset it.
        /// </summary>
        private int length = -1;
		/// <summary>
		/// Powered vehicles no longer than this count as locos in IsOnlyLocos; longer ones are
		/// treated as train-set units.
		/// </summary>
		private const int TRAINSET_LENGTH = 25;
        private const int HEAVY_FREIGHT_THRESHOLD=1000;


		public RollingStockList()
		{
			vehicles = new List<RollingStock>();
		}
		public RollingStockList(RollingStockList template)
		{
			vehicles=new List<RollingStock>();
			for(int i=0;i<template.vehicles.Count;++i)
			{
				vehicles.Add(new RollingStock(template[i]));
			}
			ReferenceDirection=template.ReferenceDirection;
		}
		/// <summary>
		/// Vehicles are copied right first, then left; the direction set inside Fill is then
		/// overridden by the given direction.
		/// </summary>
		public RollingStockList(RollingStockList left, RollingStockList right, Direction direction)
		{
			vehicles=new List<RollingStock>();
			Fill(right);
			Fill(left);
			ReferenceDirection=direction;
		}
		private void Fill(RollingStockList list)
		{
			for(int i=0;i<list.vehicles.Count;++i)
			{
				Add(new RollingStock(list.vehicles[i]));
			}
			ReferenceDirection=list.ReferenceDirection;
		}

        /// <summary>
        /// The slowest component of the Train.
        /// </summary>
		public int MaxTechAllowed
		{
			get 
			{
                if (maxTechAllowed == int.MinValue)
                {
                    maxTechAllowed = FindLowestSpeedInTrain();
                }
                return maxTechAllowed; 
			}
		}

        public int FindLowestSpeedInTrain()
        {
            // An empty list gives int.MaxValue, which then reads as no speed limit.
            int speed = int.MaxValue;
            foreach (RollingStock roll in vehicles)
            {
                if (roll.MaximumSpeed < speed)
                    speed = roll.MaximumSpeed;
            }
            return speed;
        }

        public bool HasTraction
        {
            get
            {
                return (FindAllPowerInTrain() > 0);
            }
        }
		public int FindAllPowerInTrain()
        {
            int pow = 0;
            foreach (RollingStock roll in vehicles)
            {
                // Only vehicles with positive power and traction count, so a power unit without
                // traction adds nothing.
                if (roll.Power > 0)
                    if (roll.HasTraction)
                        pow += roll.Power;
            }
            return pow;
        }

        public bool IsCarsOnly
        {
            get
            {
                bool noSteam=true;
                foreach (RollingStock roll in vehicles)
                {
                    if (roll.Power > 0)
                        if (roll.HasTraction)
                        {
                            noSteam=false;
                            break;
                        }
                }
                return noSteam;
            }
        }

        /// <summary>
        /// The combined length of all the vehicles.
        /// </summary>
		public int Length
		{
			get
			{
                if (length == -1)
                {
                    length = CalculateLength();
                }
                return length;
			}
		}

        private int CalculateLength()
        {
            int length = 0;
            foreach (RollingStock roll in vehicles)
            {
                length += roll.Length;
            }
            return length;
        }

        /// <summary>
        /// The combined weight of the vehicles, adjusted for loading.
        /// </summary>
		public int Weight
		{
			get
			{
                if (weight == 0)
                {
                    weight += this.CalculateWeight();
                }
				return weight;
			}
		}

        /// <summary>
        /// Does the rollingStockList contain a train with a raised Pantograph? 
        /// </summary>
        /// <returns>true  - Yes, at least one is raised</returns>
		public bool PantoGraphIsUp()
		{
			bool up=false;
			foreach(RollingStock roll in vehicles)
			{
				if(roll.PantographIsUp)
				{
					up=true;
					break;
				}
			}
			return up;
		}

        /// <summary>
        /// Raises all the pantographs that the RollingStockList contains.
        /// </summary>
		public void RaisePantoGraphs()
		{
			foreach(RollingStock roll in vehicles)
			{
				if(roll.HasPantograph && (!roll.PantographIsUp))
				{
					roll.PantographIsUp=true;
				}
			}
		}

        /// <summary>
        /// Lowers all the pantographs that the RollingStockList contains.
        /// </summary>
		public void LowerPantoGraphs()
		{
			foreach(RollingStock roll in vehicles)
			{
				if(roll.HasPantograph && roll.PantographIsUp)
				{
					roll.PantographIsUp=false;
				}
			}
		}

        public bool IsPassengerTrain()
        {
            bool pass = false;
            foreach (RollingStock roll in vehicles)
            {
                if (roll.PassengerCar)
                {
                    if (roll.Loaded)
                    {
                        pass = true;
                        break;
                    }
                }
            }
            return pass;
        }

        /// <summary>
        /// Check if the train is both a Passenger Train and
        /// isEmpty too. 4 January 2007.
        /// </summary>
        /// <returns></returns>
        public bool IsEmptyPassengerTrain()
        {
            bool pass = true;
            foreach (RollingStock roll in vehicles)
            {
                if (roll.PassengerCar)
                {
                    if (!roll.Loaded)
                    {
                        continue;
                    }
                    else
                    {
                        pass = false;
                        break;
                    }
                }
                else
                {
                    pass = false;
                    break;
                }
            }
            return pass;
        }

        public bool IsHeavyFreight
        {
            get
            {
                bool yes=false;
                if (this.Weight >= HEAVY_FREIGHT_THRESHOLD)
                {
                    yes = true;
                }
                return yes;
            }
        }

        public void LoadPassengers()
        {
            foreach (RollingStock roll in vehicles)
            {
                if (roll.PassengerCar)
                {
                    if (!roll.Loaded)
                    {
                        roll.Loaded = true;
                    }
                }
            }
        }

        public void UnLoadPassengers()
        {
            foreach (RollingStock roll in vehicles)
            {
                if (roll.PassengerCar)
                {
                    if (roll.Loaded)
                    {
                        roll.Loaded = false;
                    }
                }
            }
        }


		private int CalculateWeight()
		{
			int wei=0;
			foreach(RollingStock roll in vehicles)
			{
				if(roll.Loaded)
				{
					wei+=roll.WeightLoaded;
				}
				else
				{
					wei+=roll.WeightUnloaded;
				}
			}
			return wei;
		}


        /// <summary>
        /// Examines the rollingstock to see if we have a loco-
        /// hauled train.  In other words, we only check the first
        /// and the last rolling stock.  If either has power, but
        /// the other does not AND the other does NOT have power
        /// then we don't have a loco-hauled train (i.e. we have a
        /// train set).
        /// 
        /// A loco only consist (of any length) is deemed loco-hauled too!
        /// </summary>
		public bool IsLocoHauled
		{
			get	
			{	
                bool locoHauled = false;

                // The second (? New) condition, added 1-Feb-2007, is to extend the boolean calculation for:
                //      o   automatic detection of a train being loco hauled when there are locos
                //          only at each end (i.e. not train sets or other non-powered units between).
                if (IsOnlyLocos)
                    locoHauled = true;
                else
                {
                    // Loco hauled when at least one end lacks traction but some vehicle has power;
                    // powered units at both ends make a train set.
                    if (!this.First.HasTraction || !this.Last.HasTraction)
                    {
                        if (FindAllPowerInTrain() > 0)
                        {
                            locoHauled = true;
                        }
                    }
                }

                return locoHauled;
			}
		}

        /// <summary>
        /// Completely redundant in favour of IsLocoHauled.  Will
        /// probably be removed!
        /// </summary>
		public bool IsTrainSet
		{
			get
			{
				return (!IsLocoHauled);
			}
		}

        /// <summary>
        /// Check if the train is an eletric set.  Traditional
        /// diesel trains, though having a Power value AND being
        /// able to supply it, will not have pantographs.  OTOH,
        /// Electric train sets generally do!
        /// 
        /// Any rollingstock that has a pantograph declares it an
        /// electric train.
        /// 
        /// This said, if first is deemed to provide traction (a
        /// loco with pantograph?), but does NOT have pantograph,
        /// then return false.  Such wacky unit might not be able
        /// to run on electric track.
        /// </summary>
		public bool IsElectricTrain
		{
			get
            {
                bool electric = false;
                foreach (RollingStock vehicle in vehicles)
                {
                    if (vehicle.HasPantograph)
                    {
                        electric = true;
                        break;
                    }
                }

                if (this.First != null)
                {
                    // A leading vehicle with traction but no pantograph marks the train as not
                    // electric, even if a trailing vehicle has one.
                    if (electric && this.First.HasTraction && !this.First.HasPantograph)
                    {
                        electric = false;
                    }
                }
                return electric;
			}
		}

		private Direction referenceDirection;
        /// <summary>
        /// The list of vehicles has an orientation.  This property
        /// records which end is 'going first!'
        /// </summary>
        public Direction ReferenceDirection
		{
			get
			{
                return referenceDirection;
			}
			set
			{
				referenceDirection=value;
			}
		}

        /// <summary>
        /// First in the direction of travel.  Remembers the internal
        /// nature of the RollingStockList to work it out.
        /// </summary>
		public RollingStock First
		{
			get
			{
				if (vehicles.Count > 0) 
				{
					// Facing Right the first vehicle is at index 0, and facing Left it is at the
					// end; Last is the mirror image.
					if (this.ReferenceDirection == Direction.Right)
						return  vehicles[0];
					else
						return  vehicles[vehicles.Count - 1];
				}
				return null;
			}
		}
        /// <summary>
        /// Is the train set/train consist propelled by a non-end vehicle? 
        /// </summary>
		public bool IsPropelled
		{
			get
            {
                bool prop = false;
                if (!IsCarsOnly)
                {
                    // First is null for an empty list, but an empty list counts as cars only, so
                    // this line is not reached then.
                    if (!First.HasTraction)
                    {
                        prop = true;
                    }
                }
                return prop;
			}
		}
        /// <summary>
        /// Last vehicle in train.
        /// </summary>
		public RollingStock Last
		{
			get
			{
				if (vehicles.Count > 0) 
				{
					if (ReferenceDirection == Direction.Left)
						return  vehicles[0];
					else
						return vehicles[vehicles.Count - 1];
				}
				return null;
			}
		}

        /// <summary>
        /// Returns the rollingStock located at a given (integer) index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
		public RollingStock this[int index]
		{
			set
			{
				vehicles[index] = value;
			}
			get
			{
				return vehicles[index];
			}
		}
        /// <summary>
        /// Gets the number of rollingstock cars (vehicles).
        /// </summary>
		public int CarCount
		{
			get
			{
				return vehicles.Count;
			}
		}

        /// <summary>
        /// Is any vehicle in the train immobilized?
        /// </summary>
        /// <returns></returns>
		private bool IsImmobilized()
		{
			bool immob=false;
			foreach(RollingStock roll in vehicles)
			{
				if(roll.IsImmobilized)
				{
					immob=true;
					break;
				}
			}
			return immob;
		}
        /// <summary>
        /// Time for an about turn including time to couple.
        /// </summary>
		public int TurnAroundTime
		{
			get
			{
				//loco has been found with its RollingStockList
				//wish to turn the train into its opposite direction
				//availableTime.
				int delay=60;
                // Several short locos need a couple and an uncouple: 60 + 120 = 180 s, plus up to
                // 19 s random.
                if (this.IsOnlyLocos && CarCount > 1)
                {
                    // Can only be done at platform, I think,
                    //  but that's not important here.
                    delay += 120; // Couple time 1 way + Uncouple Other way.

                }
                else if (this.IsOnlyLocos)
                {
                    // A lone loco or loco-only consist of one vehicle replaces the base with 35 s
                    // rather than adding to it.
                    delay = 35; // It can move itself around then.
                }
                else if (this.IsLocoHauled)
				{
					delay+=20; //20 secs to release
				}
				else
				{
					
					//stock has to pull its length to double crossovers and reverse
					//so add 40 second per 100m 
					delay+=(int)(Length/100.0*40.0);
				}
			
				// A new Random per call is seeded from the clock, so calls within a few
				// milliseconds can return the same delay.
				Random ran=new Random();
				//add up to 20 seconds
				return(delay + ran.Next(20));
			}
		}
        /// <summary>
        /// Time to uncouple the train so additional units
        /// can better them if need be.
        /// </summary>
        public int UncoupleTime
        {
            get
            {
                int secs = 0;
                Random delay = new Random();
                if (IsLocoHauled)
                {
                    secs = 120 + delay.Next(30);
                }
                else if (IsCarsOnly)
                {
                    secs = 30 + delay.Next(45);
                }
                else
                    secs = 60 + delay.Next(30);

                return secs;
            }
        }

        /// <summary>
        /// Time to couple together the disparate parts of a train.
        /// </summary>
        /// <param name="isAtPlatform">Take into account couple speed past a platform (or not).</param>
        /// <returns></returns>
        public int CoupleTime(bool isAtPlatform)
        {
            int secs = 0;
            Random rndDelay = new Random();
            if (isAtPlatform)
            {
                if (this.IsLocoHauled)
                {
                    if (this.IsPropelled)
                    {
                        secs = 60 + rndDelay.Next(30);
                    }
                    else
                        secs = 120 + rndDelay.Next(60);
                }
                else
                    secs = 60 + rndDelay.Next(60);
            }
            else
            {
                if (this.IsLocoHauled)
                {
                    // Away from a platform the time grows with length: a 300 m propelled train
                    // takes 30 + 60 = 90 s; a pulled one takes 120 + 360 = 480 s.
                    if (IsPropelled)
                        secs = (int)(30 + 20 * Length / 100.0);
                    else
                        secs = (int)(120 + 120 * Length / 100.0);
                }
                else
                {
                    // auto coupling not allowed, I guess.
                    secs = 300; // five minutes.
                }
            }
            return secs;
        }

        public bool IsOnlyLocos
        {
            get
            {
                // An empty list is reported as only locos.
                bool yes=true;
                foreach (RollingStock roll in vehicles)
                {
                    if (roll.HasTraction)
                    {
                        if (roll.Length <= TRAINSET_LENGTH)
                        {
                            continue; // Still only locos in the train so far ...
                        }
                        else
                        {
                            yes = false;
                            break;
                        }
                    }
                    else
                    {
                        yes = false;
                        break;
                    }

                }
                return yes;
            }
        }

        public override string ToString()
        {
            string str = "Loco hauled";
            if (!this.IsLocoHauled)
            {
                str = "Train set(s)";
            }
            return "{ " + str + ":" + vehicles.Count + " vehicles }";
        }

        internal void Add(RollingStock rollingStock)
        {
            vehicles.Add(rollingStock);
        }
        internal void Split(int index, out RollingStockList leftVehicles, out RollingStockList rightVehicles)
        {
            leftVehicles = new RollingStockList();
            rightVehicles = new RollingStockList();

            if (this.ReferenceDirection == Direction.Left)
            {
                // Facing Left, index counts from the far end: the last index+1 vehicles go left
                // and the rest go right.
                leftVehicles.vehicles.AddRange(vehicles.GetRange(vehicles.Count - index - 1, index + 1));
                rightVehicles.vehicles.AddRange(vehicles.GetRange(0, vehicles.Count - index - 1));
            }
            else
            {
                // Facing Right, vehicles 0..index go right and the remainder go left; both parts
                // keep the default direction.
                rightVehicles.vehicles.AddRange(vehicles.GetRange(0, index + 1));
                leftVehicles.vehicles.AddRange(vehicles.GetRange(index + 1, vehicles.Count - index - 1));
            }
        }
        public void Reverse()
        {
            // Only the list order is reversed; ReferenceDirection is unchanged, so First and Last
            // swap ends.
            vehicles.Reverse();
        }
        internal int SubLength(int index)
        {
            // Indexes past the end are clamped to the last vehicle, so SubLength(CarCount) equals
            // the full length.
            index = Math.Min(index, this.CarCount - 1);
            int length = 0;
            for (int i = 0; i <= index; ++i)
            {
                length += vehicles[i].Length;
            }
            return length;
        }

        public bool HasFrontPantographOnly
        {
            get
            {
                // Throws on an empty list because First and Last are null.
                return (this.First.HasPantograph && !this.Last.HasPantograph);
            }
        }
	}
}
