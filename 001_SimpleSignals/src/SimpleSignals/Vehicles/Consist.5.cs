/*
 * Works out what a train's driver reacts to ahead, and keeps the train-control fields and speed
 * profile that follow from it. DriverDistance is the core: it walks On (the occupied tracks)
 * merged with Ahead, finding signals, block-section boundaries, other consists, platform and
 * reversal markers, stacks and track speed limits. It pushes each of these into the profile as a
 * distance and target speed, updates the next and over-next signal speeds and the distance to the
 * next signal, and returns the nearest object. Most distances start from On.Length minus Distance
 * minus Length, the part of On.Last still ahead of the head, and add whole track lengths beyond
 * it. PreComputeTurnAround tests for or places turnaround markers, RemoveMarker consumes platform
 * markers and scores stops, and Kill releases the occupied track.
 */
using System;
using System.Windows.Forms;
using SimpleSignals.Infrastructure;
using SimpleSignals.MovementOrders;
using SimpleSignals.Vehicles;
using System.ComponentModel;
using SimpleSignals.Simulation;

namespace SimpleSignals.Vehicles
{
	public partial class Consist
	{
		/// <summary>
		/// With computeAdd true this only reports whether a turnaround spot exists for the first
		/// current order; with it false it also places the marker, and clears turnaround markers
		/// when the first order is not a turnaround or there are no orders. It returns false while
		/// SpecialPullForwardTurnAround is set, because that whole path is then skipped.
		/// </summary>
		private bool PreComputeTurnAround(bool computeAdd)
		{
			bool found = false;

			// Searches run over occupied tracks followed by tracks ahead, and start at On.Last's
			// index, so tracks behind the head track are never chosen.
			ConsistQueue temp = ConsistQueue.Merge(on, ahead);
			// Added to the consist Length, so the train needs Length + 10 of track to fit on the
			// turnaround track or station stretch.
			const double BLOCK_TOLERANCE = 10;
			if (this.CurrentOrders.Count > 0)
			{
				if (this.CurrentOrders.First.Value.MovementKind == MovementOrder.Kind.Turnaround)
				{
					TurnaroundOrder order = (TurnaroundOrder)this.CurrentOrders.First.Value;

					if (!SpecialPullForwardTurnAround)
					{
						Track turnAroundTrack = null;
						if (!string.IsNullOrEmpty(order.TurnAroundTrack))
						{
							// A named track takes the place of the station search below; if the
							// name resolves to null, the station search is used instead.
							turnAroundTrack = this.simulation.TrackByDescription(order.TurnAroundTrack);
						}

						if (turnAroundTrack != null)
						{
							int indexOfTurnOnTrack = this.on.IndexOf(this.on.Last);
							for (int i = indexOfTurnOnTrack; i < temp.Count; i++)
							{
								Track t = temp[i];
								if (turnAroundTrack == t)
								{
									// Only boundary tracks, or interior tracks that are real
									// platforms, qualify, and they must be at least Length + 10
									// long; the first match in search order wins.
									if (t.TrackType == Track.Type.Boundary || (t.TrackType == Track.Type.Interior && t.IsRealPlatform))
									{
										if (this.Length + BLOCK_TOLERANCE <= t.Length)
										{
											if (!computeAdd)
											{
												// MoveToEnd puts the marker at offset t.Length, the
												// track's far end; otherwise it goes at offset
												// Length + 10, for example 100 for a 90-long
												// consist.
												if (order.MoveToEnd)
												{
													AddTurnAroundMarker(t, t.Length, order);
												}
												else
												{
													AddTurnAroundMarker(t, (int)(this.Length + BLOCK_TOLERANCE), order);
												}
											}
											found = true;
											break;
										}
									}
								}
							}
						}
						else
						{
							int indexOfTurnOnTrack = this.on.IndexOf(this.on.Last);
							Track turnAroundStart = null;
							Track turnAroundEnd = null;
							// distance totals consecutive station tracks starting at the current
							// candidate, and restarts at t.Length for each candidate.
							double distance = 0;

							for (int i = indexOfTurnOnTrack; i < temp.Count; i++)
							{
								Track t = temp[i];
								turnAroundStart = t;
								distance = t.Length;
								// On reaching a track of order.TurnAroundStation, the following
								// tracks of the same station are added until their total exceeds
								// Length + 10 or the station ends.
								if (simulation.IsMemberOfStation(order.TurnAroundStation, t))
								{
									turnAroundEnd = t;
									for (int j = i + 1; this.Length + BLOCK_TOLERANCE > distance && j < temp.Count; j++)
									{
										if (!simulation.IsMemberOfStation(order.TurnAroundStation, temp[j])) break;
										distance += temp[j].Length;
										turnAroundEnd = temp[j];
									}

									// The search stops only when the stretch is long enough and
									// ends on a boundary track or a real interior platform;
									// otherwise it moves on, keeping the values from the last
									// stretch examined.
									if (this.Length + BLOCK_TOLERANCE < distance)
									{
										if (turnAroundEnd.TrackType == Track.Type.Boundary || (turnAroundEnd.TrackType == Track.Type.Interior && turnAroundEnd.IsRealPlatform))
										{
											break;
										}
									}
								}
							}

							// turnAroundEnd stays non-null once any station track has been met, so
							// found becomes true even when the last stretch examined was shorter
							// than Length + 10.
							if (turnAroundStart != null && turnAroundEnd != null)
							{
								if (!computeAdd)
								{
									// Offset into the end track at which Length + 10 of the
									// stretch is covered. Example: consist 90, station tracks 60
									// and 70, so distance = 130 and offset = 70 - (130 - 90 - 10)
									// = 40, and 60 + 40 = 100.
									AddTurnAroundMarker(turnAroundEnd, (int)(turnAroundEnd.Length - (distance - this.Length - BLOCK_TOLERANCE)), order);
								}
								found = true;
							}
						}
					}
				}
				else if (!computeAdd)
				{
					// Any first order other than a turnaround drops existing turnaround markers,
					// but only when placing, not when just checking.
					ClearTurnAroundMarkers();
				}
			}
			else
			{
				if (!computeAdd) ClearTurnAroundMarkers();
			}
			return found;
		}

		/// <summary>
		/// Looks ahead from the head of the consist for the next signal or block section boundary,
		/// and determines the distance ahead to it.
		/// </summary>
		/// <param name="Distance">Variable the next signal ahead distance will be returned within</param>
		/// <returns>Signal that is ahead, otherwise null</returns>
		private object NextSignalAheadOfTrain(ref double Distance)
		{
			Distance = 0;
			Track lookAt = this.on.Last;
			object signal = null;
			GetSignalOrSection(ref signal, lookAt);
			// The head gap is the part of On.Last ahead of the head; a signal on On.Last is
			// reported at this distance.
			Distance = (double)(this.On.Length - this.Distance - this.Length);
			// Each ahead track is checked in order and its full length is added after the check.
			// So a signal on the k-th ahead track is reported at the head gap plus the lengths of
			// ahead tracks 1..k. Example: gap 40 and ahead lengths 100 and 80, with the signal on
			// the second, gives 220. Returns null if nothing is found.
			for (int i = 0; signal == null && this.ahead.Count > i; i++)
			{
				lookAt = this.ahead.Peek(i);
				GetSignalOrSection(ref signal, lookAt);
				Distance += lookAt.Length;
			}
		  return signal;
		}

		/// <summary>
		/// Sets sig to the signal facing CurrentDirection, or else to the track itself when it is a
		/// block section or has a section on that side. Leaves sig untouched when neither applies,
		/// so an earlier result from the caller survives.
		/// </summary>
		private void GetSignalOrSection(ref object sig, Track track)
		{
			if (this.CurrentDirection == Direction.Right)
			{
				if (track.RightSignal != null) sig = track.RightSignal;
				else if (track.IsBlockSection || track.sectionRight != null) sig = track;
			}
			else
			{
				if (track.LeftSignal != null) sig = track.LeftSignal;
				else if (track.IsBlockSection || track.sectionLeft != null) sig = track;
			}
		}

		/// <summary>
		/// Acts only for Platform markers: it removes every marker with that reason on the track
		/// whose Description equals track, and credits a platform stop for each one removed.
		/// </summary>
		private void RemoveMarker(string ID, string track, MovementMarkerReason reason)
		{
			int i = 0;
			if (reason == MovementMarkerReason.Platform)
			{
				// i only advances when nothing is removed, because RemoveAt shifts the next marker
				// into slot i.
				while (i < this.markers.Count)
				{
					MovementMarker m = this.markers[i];
					if (m.track.Description == track && reason == m.reason)
					{
						DateTime now;
						// Per removed marker, only the first unvisited stop at the marker's
						// station is marked visited, so repeated stops at one station are consumed
						// in list order.
						foreach (PlatformItem pli in this.PlatformStops)
						{
							if (pli.Platform.Station == m.platform.Station && !pli.Visited)
							{
								now = simulation.timer.Now;
								pli.Visited = true;
								if (pli.StopType == PlatformItem.PlatformStopType.ArriveDepart)
								{
									// On-time credit needs the simulation clock to be earlier than
									// both Arrive + 2 minutes and Depart + 2 minutes. With Arrive
									// 10:00 and Depart 10:05, now 10:01 earns it and now 10:03
									// does not.
									if (now < pli.Depart.AddMinutes(2) && now < pli.Arrive.AddMinutes(2))
										simulation.salary.Update(GamePlay.Salary.SalaryValues.TrainStopsOnTime);
								}
								break;
							}
						}
						this.markers.RemoveAt(i);
					}
					else i++;
				}
			}
		}

		public void SetTimeOut(int timeOutMilliseconds)
		{
			// Stores an absolute deadline on the simulation clock rather than a countdown, so the
			// timeout follows simulated time.
			this.TimeOut = simulation.timer.Now.AddMilliseconds(timeOutMilliseconds);
		}

		/// <summary>
		/// Returns the first marker with the given reason whose track is the same Track object, or
		/// default(MovementMarker) when none matches. DriverDistance calls it only after
		/// MarkerExists, which matches on the track Description instead.
		/// </summary>
		private MovementMarker GetMarker(Track lookedAt, MovementMarkerReason movementMarkerReason)
		{
			MovementMarker marker;
			{
				marker = default(MovementMarker);
			}
			for (int i = 0; i < this.markers.Count; i++)
			{
				if (this.markers[i].reason == movementMarkerReason && this.markers[i].track == lookedAt)
				{
					marker = this.markers[i];
					break;
				}
			}
			return marker;
		}

		/// <summary>
		/// True when any marker's track Description equals track and its reason matches; the loop
		/// stops at the first match.
		/// </summary>
		private bool MarkerExists(string track, MovementMarkerReason reason)
		{
			bool found = false;			
			for (int i = 0; i < this.markers.Count; i++)
			{
				found = (this.markers[i].track.Description == track && reason == this.markers[i].reason);
				if (found) break;
			}
			return found;
		}	
		
		/// <summary>
		/// Returns how far ahead the driver must aim for objAhead, or double.MaxValue when it
		/// imposes nothing. Consists, markers and tracks always give their distance. A signal gives
		/// it only when it shows no proceed aspect, or when it is headed away from this train's
		/// HeadedTowards and no turnaround is likely ahead.
		/// </summary>
		private double DriverCalculatesTargetDistance(DriverSees objAhead)
		{
			double dist = double.MaxValue;
			if (objAhead.obj is Signal)
			{
				Signal sig = objAhead.obj as Signal;
				
				if (sig.SignalAspect != Signal.VisualAspect.TurnedDownProceed && sig.SignalAspect != Signal.VisualAspect.Proceed && sig.SignalAspect != Signal.VisualAspect.TurnedUpProceed)
				{
					dist = objAhead.distance;
				}

                if (!string.IsNullOrEmpty(sig.HeadedTowards))
                {
                    if (!sig.IsHeadedCorrectDirection(this.HeadedTowards))
                    {
                        if (!this.TrainLikelyDoesTurnaroundAhead())
                        {
                            dist = objAhead.distance;
						}
					}
				}
			}
			if (objAhead.obj is Consist)
			{
				dist = objAhead.distance;
			}
			if (objAhead.obj is MovementMarker)
			{
				dist = objAhead.distance;
			}
			if (objAhead.obj is Track)
			{
				dist = objAhead.distance;
			}
			return dist;
		}

		/// <summary>
		/// Used wherever the consist is joined into text, for example the ObservedConsist string
		/// built in DriverDistance.
		/// </summary>
		public override string ToString()
		{
			return "{ " + this.Guid + " : " + this.ID + " }";
		}
		
		/// <summary>
		/// Finds the nearest collision boundary ahead of the head and writes it into ds; ds is left
		/// unchanged when no boundary qualifies.
		/// </summary>
		private void CollisionDetection(ref DriverSees ds, Collision collisionReport)
		{
			// dist is the part of On.Last already behind the head: its length minus the head gap.
			// Subtracting it from a sum that starts with On.Last's full length gives a distance
			// from the head. Example: On.Last 200 and gap 50 give dist 150; a boundary 30 into the
			// next track gives 230 - 150 = 80.
			double dist = this.on.Last.Length - (this.on.Length - this.Distance - this.Length);
			double nearestCollision = double.MaxValue;
			Consist nearestConsist = null;
			double distance;
			foreach (CollisionItem collisionItem in collisionReport.Boundaries)
			{
				distance = 0;
				bool breakViaOnLast = false;

				if (CurrentDirection == Direction.Right)
				{
					ConsistQueue temp = ConsistQueue.Merge(On, Ahead);
					for (int i = this.On.Count - 1; i < temp.Count; i++)
					{
						if (temp[i] != collisionItem.track)
						{
							distance += temp[i].Length;
						}
						else
						{
							// Moving right, the boundary's offset into its track is p.X.
							distance += collisionItem.p.X;
							// A boundary found on On.Last within Distance, where that track is
							// also On.First, is ignored as not being ahead.
							if (i == On.Count - 1 && distance <= this.Distance && this.On.First == collisionItem.track)
							{
								breakViaOnLast = true;
							}
							break; // end the search when reaching the track
						}
					}
				}
				else
				{
					ConsistQueue temp = ConsistQueue.Merge(On, Ahead);
					for (int i = this.On.Count - 1; i < temp.Count; i++)
					{
						if (temp[i] != collisionItem.track)
						{
							distance += temp[i].Length;
						}
						else
						{
							// Moving left, the offset is measured from the other end: track length
							// minus p.Y.
							distance += (collisionItem.track.Length - collisionItem.p.Y);
							if (i == this.On.Count - 1 && distance <= this.Distance && this.On.First == collisionItem.track)
							{
								breakViaOnLast = true;
							}
							break; // end the search when reaching the track
						}
					}
				}
				// Keeps the smallest distance. Results below 0.1, including negative ones, are
				// raised to 0.1, so an overlapping consist still gives a positive stopping
				// distance.
				if (distance - dist < nearestCollision && !breakViaOnLast)
				{
					nearestCollision = distance - dist;
					if (nearestCollision < 0.1) nearestCollision = 0.1;
					nearestConsist = collisionItem.consist;
				}
			}
			if (nearestConsist != null)
			{
				ds.distance = nearestCollision;
				ds.obj = nearestConsist;
			}
		}

		/// <summary>
		/// Records the signal in the speed profile. Returns true when the driver must stop for it,
		/// and then clamps currentVisibility to the signal's distance so later searches don't look
		/// past it.
		/// </summary>
		private bool SignalSeenAndRecorded(ref double currentVisibility, ref DriverSees signalObserved)
		{
			bool seeing = false;
			Signal sig = signalObserved.obj as Signal;
			

			// Proceed aspects give TargetSpeed, except TurnedDownProceed, which gives 30; any
			// other aspect gives 0.
			int targetSpeed = (((Signal)sig).IsProceed) ? ((Signal)sig).SignalAspect != Signal.VisualAspect.TurnedDownProceed ? ((Signal)sig).TargetSpeed : 30 : 0; // assume Stop (i.e. 0 target speed)
			bool isHeadedWrongWay = false;
			if (!string.IsNullOrEmpty(((Signal)sig).HeadedTowards))
			{
				// A train HeadedTowards of "***" skips the direction check.
				if (this.HeadedTowards != "***")
				{
					if (!sig.IsHeadedCorrectDirection(this.HeadedTowards))
					{
						if (!this.TrainLikelyDoesTurnaroundAhead()) isHeadedWrongWay = true;
						else isHeadedWrongWay = false;
					}
				}
				else isHeadedWrongWay = false;
			}
			
			// A wrong-way signal counts as a stop unless TrainContinuesInWrongDirection; its
			// profile entry then uses speed 0.
			if (targetSpeed == 0 || (isHeadedWrongWay && !this.TrainContinuesInWrongDirection))
			{
				if (currentVisibility > signalObserved.distance) currentVisibility = signalObserved.distance;
				targetSpeed = 0;
				seeing = true;
			}
			// Every signal passed to this method is added to the profile, proceed or not, so
			// proceed limits also shape the profile.
			profile.Add(signalObserved.distance, targetSpeed, sig.Description, sig);
			return seeing;
		}

		/// <summary>
		/// Any increase over the stored value sets HasPassedSignal true, and an equal or smaller
		/// value sets it false. The Category attributes group these members in a property grid.
		/// </summary>
		[Category("Train Control System"), Description("")]
		public double DistanceToNextSignal
		{
			get
			{
				return distanceToNextSignal;
			}
			set
			{
				if (value > distanceToNextSignal)
				{
					HasPassedSignal = true;
				}
				else
				{
					HasPassedSignal = false;
                }
				distanceToNextSignal = value;
            }
        }
		
		/// <summary>
		/// Setting true also latches MyLastSignalWasAYellowSignal from NextSignalTargetSpeed below
		/// 40; setting false leaves that flag as it is. DriverDistance writes the
		/// nextSignalTargetSpeed field before assigning DistanceToNextSignal, so the latch sees the
		/// newly computed speed.
		/// </summary>
		[Category("Train Control System"), Description("")]
		public bool HasPassedSignal
		{
			get { return hasPassedSignal; }
			set 
			{
                hasPassedSignal = value;
                if (value)
                {
				    if (this.NextSignalTargetSpeed < 40)
				    {
				         MyLastSignalWasAYellowSignal = true;
                    }
				    else
				    {
				        MyLastSignalWasAYellowSignal = false;
                    }
				}
            }
		}

		/// <summary>
		/// When the value differs from backValueOfnextSignalTargetSpeed, or while
		/// PreviousNextSignalTargetSpeed is -1, the current field value is first copied into
		/// PreviousNextSignalTargetSpeed and the back value. Direct writes to the
		/// nextSignalTargetSpeed field bypass this.
		/// </summary>
		[Category("Train Control System"), Description("")]
		public int NextSignalTargetSpeed
		{
			get
			{
				return nextSignalTargetSpeed;
			}
			set
			{
				if (value != backValueOfnextSignalTargetSpeed || PreviousNextSignalTargetSpeed == -1)
				{
					PreviousNextSignalTargetSpeed = nextSignalTargetSpeed;
					backValueOfnextSignalTargetSpeed = nextSignalTargetSpeed;
				}
				nextSignalTargetSpeed = value;
            }
        }

		[Category("Train Control System"), Description("")]
		public int PreviousNextSignalTargetSpeed
		{
			get
			{
				return previousNextSignalTargetSpeed;
			}
			set
			{
				previousNextSignalTargetSpeed = value;
            }
        }

		[Category("Train Control System"), Description("")]
		public int OverNextSignalTargetSpeed
		{
			get
			{
				return overNextSignalTargetSpeed;
			}
			set
			{
				overNextSignalTargetSpeed = value;
            }
        }

		/// <summary>
		/// Uses the over-next speed: anything below 40 counts, so a turned-down proceed (30) and a
		/// stop (0) both read as yellow.
		/// </summary>
		[Category("Train Control System"), Description("")]
		public bool ISeeAYellowSignal
		{
			get
			{
				if (overNextSignalTargetSpeed < 40)
				{
					return true;
                }
				return false;
            }
		}
		
		/// <summary>
		/// The threshold is 40 on the next signal's speed, so the 30 from a turned-down proceed
		/// also reads as a stop.
		/// </summary>
		[Category("Train Control System"), Description("")]
		public bool ISeeASignalShowingStop
		{
			get
			{
				if (this.NextSignalTargetSpeed < 40)
				{
					return true;
                }
				return false;
            }
		}

		/// <summary>
		/// Latched by the HasPassedSignal setter each time a signal is passed.
		/// </summary>
		[Category("Train Control System"), Description("")]
		public bool MyLastSignalWasAYellowSignal
		{
			get
			{
				return myLastSignalWasAYellowSignal;
			}
			set
			{
				myLastSignalWasAYellowSignal = value;
			}
		}


		/// <summary>
		/// Determines if there are any movement-altering objects ahead of the train, returing:-
		/// 1) The distance ahead of the train, where a train *must* plan to stop so as to not collide into another same-direction consist.
		/// 2) The distance the train can travel *through* a station platform/marker (without stopping).
		/// 3) The signal ahead and its aspect indication. 
		/// 4) The distance a block section will effectively behave as a signal (because it is not occupied).
		/// </summary>
		/// <returns>DriverSees structure of the nearest object in front of the train.</returns>
		public DriverSees DriverDistance
		{
			// Each read clears and refills the speed profile, may remove current orders, and
			// rewrites the Observed strings and the train-control fields, so reading it is a
			// computation with side effects.
			get
			{
				// low shrinks to the nearest signal or block boundary found in the
				// distance-to-next-signal region and becomes DistanceToNextSignal.
				double low = int.MaxValue;
				// The profile ceiling is the lowest limit under the train capped by the vehicles'
				// maximum, with 20 forced during a special reverse turnaround.
				double topspeed = Math.Min(LowestUnderTrain(), this.Vehicles.MaxTechAllowed);
				if (this.SpecialReverseTurnAround)
				{
					topspeed = 20; // overridden.
				}

				this.profile.Clear(topspeed);

				// A distance of -1 marks each of the four candidates as not seen; the final region
				// compares only those above -1.
				DriverSees rv = new DriverSees();
				rv.distance = -1;
				DriverSees station = new DriverSees();
				station.distance = -1;
				DriverSees signal = new DriverSees();
				signal.distance = -1;
				DriverSees occupied = new DriverSees();
				occupied.distance = -1;

				// A local copy of visibility that the signal and consist regions shrink, limiting
				// how far the later platform marker search looks.
				double currentVisibility = this.CurrentVisibility;
				double distance = 0;

				bool markerObservedThisRound = false;
				bool signalObservedThisRound = false;
				distance = 0;
				
				/*	Each loop searches the consist length for track consists, considering track in train direction.  
					The search gets the current track indicated by the train "on" property, before running the rolling stock
					length test, given by the Consist.Length property. */

				#region consist nearby revealing the presence of a signal
				/* deal with a signal that wasn't spotted because of the presence of another consist obscuring the distance between the train to the signal, but will indicate a STOP indication. */
				{
					if (this.on.Count > 0)
					{
						ConsistQueue temp = ConsistQueue.Merge(On, Ahead);
						Track lookedAt = this.on.Last;
						double dist = 0;
						int indexOfSearch = temp.IndexOf(this.on.Last);
						double trackAlreadyTravelledOver = (double)(this.on.Length - this.distance - this.Length);
						bool foundSignal = false;

						// On.Last's own signal is placed at the head gap, the end of that track.
						if (this.On.Last.Signal(CurrentDirection) != null)
						{
							signal.obj = this.On.Last.Signal(CurrentDirection);
							signal.distance = trackAlreadyTravelledOver;
							foundSignal = SignalSeenAndRecorded(ref currentVisibility, ref signal);
						
							// At standstill, the first signal seen sets CurrentSignalSpeed,
							// dividing its TargetSpeed by 3.6 to get m/s; a stop aspect gives 0.
							if (this.speed == 0)
							{
								if (!signalObservedThisRound) // the first time ONLY
								{
									signalObservedThisRound = true;
									if (((Signal)signal.obj).IsProceed)
										CurrentSignalSpeed = ((Signal)signal.obj).TargetSpeed / 3.6;
									else
										CurrentSignalSpeed = 0;
								}
							}
						}
						
						if (!foundSignal)
						{
							// Index On.Count is the first ahead track in the merged queue, and
							// dist restarts at the head gap.
							indexOfSearch = this.On.Count;
							dist = this.On.Length - this.Length - this.Distance;

							while (temp.Count > indexOfSearch)
							{
								Track lookAt = temp[indexOfSearch];   // the look at track indicates the first to tail track the rolling stock occupies

								// A track counts only if its far end is within visibility, and its
								// signal is placed at that far end. The search stops at the first
								// signal that SignalSeenAndRecorded reports as a stop, so proceed
								// signals before it are recorded but passed.
								if (lookAt.Length + dist <= currentVisibility)
								{
									if (lookAt.Signal(CurrentDirection) != null)
									{
										signal.obj = lookAt.Signal(CurrentDirection);
										signal.distance = dist + lookAt.Length;
										foundSignal = SignalSeenAndRecorded(ref currentVisibility, ref signal);

										if (this.speed == 0)
										{
											if (!signalObservedThisRound) // the first time ONLY
											{
												signalObservedThisRound = true;
												if (((Signal)signal.obj).IsProceed)
													CurrentSignalSpeed = ((Signal)signal.obj).TargetSpeed / 3.6;
												else
													CurrentSignalSpeed = 0;
											}
										}
                                        if (foundSignal)
                                        {
                                            break;
                                        }
                                    }
								}
								indexOfSearch++;
								dist += lookAt.Length;
							}
						}
					}
				}
				#endregion

				#region look for collision detection
				{
					if (this.on.Count > 0)
					{
						ConsistQueue temp = ConsistQueue.Merge(On, Ahead);
						// From On.Last onward, only the first occupied track that yields any
						// collision boundaries is examined.
						for (int indexOfSearch = this.On.Count - 1; indexOfSearch < temp.Count; indexOfSearch++)
						{
							if (temp[indexOfSearch].Occupied)
							{
								Collision collisionReport = new Collision(temp[indexOfSearch], simulation.consistList.Consists, this);
								if (collisionReport.Boundaries.Count > 0)
								{
									CollisionDetection(ref rv, collisionReport);
									break;
								}
							}
						}
					}
				}
				#endregion

				#region Consist presents Signal aspect indication
				if (rv.distance > -1)
				{
					// The consist ahead becomes a stop point in the profile at its distance.
					this.profile.Add(rv.distance, 0, (rv.obj as Consist).ID, rv.obj);

					#region turnaround terminal where it's possible to ignore a specific signal at the despatch end of a line
					// With this setting on, meeting the partner of a couple order that lies past
					// turnaround orders drops the orders in front of it until the couple order is
					// current; UpdateOrders runs after each removal.
					if ((bool)simulation.Settings["TURNAROUNDIGNOREEXPERT"])
					{
						MovementOrder order = null;
						if (CoupleExistsAfterTurnArounds(ref order))
						{
							if ((rv.obj as Consist).ID == ((CoupleOrder)order).ID_Partner)
							{
								while (order != this.CurrentOrders.First.Value)
								{
									this.CurrentOrders.RemoveFirst();
									UpdateOrders();
								}
							}
						}
					}
					#endregion

					// Visibility is clamped to the consist ahead, so platform markers beyond it
					// are not seen.
					if (currentVisibility > rv.distance)
						currentVisibility = rv.distance;
				}
				#endregion

				#region platform or Exit marker present, driver visibility adjusted...
				{
					distance = 0;

					if (this.on.Count > 0)
					{
						ConsistQueue temp = ConsistQueue.Merge(On, Ahead);
						Track lookedAt = this.on.Last;

						double dist = 0;
						int indexOfSearch = temp.IndexOf(this.on.Last);
						double trackAlreadyTravelledOver = (double)(this.on.Length - this.distance - this.Length);
						bool foundMarker = false;

						// Marker distance is an offset from the track end the train reaches first,
						// in both directions. On On.Last it becomes the head gap minus what lies
						// beyond the marker: track 300, gap 100 and marker at 250 give 100 - 50 =
						// 50.
						if (MarkerExists(this.On.Last.Description, MovementMarkerReason.Platform))
						{
							MovementMarker marker = GetMarker(this.On.Last, MovementMarkerReason.Platform);
							if (CurrentDirection == Direction.Right)
							{
								dist = trackAlreadyTravelledOver - (this.On.Last.Length - marker.distance);
							}
							else
							{
								dist = trackAlreadyTravelledOver - (this.On.Last.Length - marker.distance);
							}
							
							station.distance = dist;
							station.obj = marker;
							foundMarker = true;
							markerObservedThisRound = true;
						}

						if (!foundMarker)
						{
							indexOfSearch = this.On.Count;
							dist = (double)(this.On.Length - this.Length - this.Distance);
							
							while (temp.Count > indexOfSearch)
							{
								Track lookAt = temp[indexOfSearch];   // the look at track indicates the first to tail track the rolling stock occupies
								// Ahead tracks count only when wholly within visibility; the first
								// one with a platform marker wins, and the search stops.
								if (lookAt.Length + dist <= currentVisibility && MarkerExists(lookAt.Description, MovementMarkerReason.Platform))
								{
									MovementMarker marker = GetMarker(lookAt, MovementMarkerReason.Platform);

									if (CurrentDirection == Direction.Right)
									{
										dist = dist + marker.distance ;
									}
									else
									{
										dist = dist + marker.distance;
									}

									station.distance = dist;
									station.obj = marker;
									foundMarker = true;
									markerObservedThisRound = true;
                                    break;
								}
								indexOfSearch++;
								dist += lookAt.Length;
							}
						}
					}
				}
				#endregion

				#region Reverse marker indication
				// Reversal markers are looked for only when no platform marker was found, and they
				// reuse the station slot; unlike platforms, no visibility limit applies.
				if (!markerObservedThisRound)
				{
					distance = 0;

					if (this.on.Count > 0)
					{
						ConsistQueue temp = ConsistQueue.Merge(On, Ahead);
						Track lookedAt = this.on.Last;

						double dist = 0;
						int indexOfSearch = temp.IndexOf(this.on.Last);
						double trackAlreadyTravelledOver = (double)(this.on.Length - this.distance - this.Length);
						bool foundMarker = false;

						if (MarkerExists(this.On.Last.Description, MovementMarkerReason.Reversal))
						{
							MovementMarker marker = GetMarker(this.On.Last, MovementMarkerReason.Reversal);
							if (CurrentDirection == Direction.Right)
							{
								dist = trackAlreadyTravelledOver - (this.On.Last.Length - marker.distance);
							}
							else
							{
								dist = trackAlreadyTravelledOver - (this.On.Last.Length - marker.distance);
							}

							station.distance = dist;
							station.obj = marker;
							foundMarker = true;
						}

						if (!foundMarker)
						{
							indexOfSearch = this.On.Count;
							dist = (double)(this.On.Length - this.Length - this.Distance);

							while (temp.Count > indexOfSearch)
							{
								Track lookAt = temp[indexOfSearch];   // the look at track indicates the first to tail track the rolling stock occupies
								if (MarkerExists(lookAt.Description, MovementMarkerReason.Reversal))
								{
									MovementMarker marker = GetMarker(lookAt, MovementMarkerReason.Reversal);

									if (CurrentDirection == Direction.Right)
									{
										dist = dist + marker.distance;
									}
									else
									{
										dist = dist + marker.distance;
									}

									// Ahead reversal markers are reported 10 beyond their
									// position.
									station.distance = dist + 10;
									station.obj = marker;
									foundMarker = true;
									break;
								}
								indexOfSearch++;
								dist += lookAt.Length;
							}
						}
					}
				}
				#endregion

				#region Block occupied indication
				distance = 0;

				if (this.on.Count > 0)
				{
					this.on.Peek(this.on.Count - 1);

					/* deal with a block track occupied indication that wasn't spotted because of the presence of another consist obscuring the distance between the train to the track section occupied */
					distance = (double)(on.Length - this.Distance - this.Length);
					if (currentVisibility >= distance && this.ahead.Count > 0)
					{
						occupied.distance = distance;
						Track toLook = this.ahead.First;
						// Between two non-block tracks the distance is extended but obj stays
						// null, so this never counts as a seen occupation.
						if (!toLook.IsBlockSection && !this.on.Last.IsBlockSection)
						{
							occupied.distance += toLook.Length;
						}
						else
						{
							// The section comes from On.Last if that is a block section, otherwise
							// from the ahead track.
							Section section = (this.on.Last.IsBlockSection) ? this.on.Last.BlockSection : toLook.BlockSection;

							// A clear block adds its section MaxSpeed at the boundary when the
							// ahead track is itself a block section. An occupied one adds a stop
							// there and becomes the occupation candidate.
							if (!toLook.Occupied)
							{
								if (toLook.IsBlockSection)
									this.profile.Add(occupied.distance, section.MaxSpeed, section.Description, toLook);
								occupied.distance += toLook.Length; // try to make Driver accept Occupied as opposed to blockSection clear
							}
							else
							{
								occupied.obj = toLook;
								this.profile.Add(occupied.distance, 0, section.Description, toLook);
							}
						}
					}
				}
				#endregion

				#region look for Waitfor stack & detention
				double detentionDistance = -1;
				SpawnStack spawnStack = null;
				// While waiting on a stack, the train is held at the end of On.Last, or at the end
				// of the first ahead track if only that one is a stack, with a stop named after
				// the stack.
				if (this.WaitingOnStack)
				{
					if (this.on.Last.IsStack)
					{
						spawnStack = this.on.Last.MemberOfStack;
						detentionDistance = (double)(this.On.Length - (this.distance + this.Length));
					}
					else if (this.ahead.Count > 0)
					{
						if (this.ahead.First.IsStack)
						{
							spawnStack = this.ahead.First.MemberOfStack;
							detentionDistance = (double)(this.On.Length - (this.distance + this.Length)) + this.ahead.First.Length;
						}
					}
				}
				else
				{
					// Otherwise, standing still on a stack lets the train start at PROPELLIMIT.
					if (this.On.Last.IsStack && this.speed == 0)
					{
						CurrentSignalSpeed = PROPELLIMIT;
					}
				}

				if (detentionDistance > -1 && spawnStack != null)
				{
					this.profile.Add(detentionDistance, 0, spawnStack.FriendlyName);
				}
				#endregion

				#region look for Spawn point ahead
				// An occupied spawn point directly after the stack track holds the train 10 short
				// of the end of On.Last.
				if (this.On.Last.IsStack)
				{
					Track ahead = this.On.Last.Next(CurrentDirection);
					if (ahead != null)
					{
						if (ahead.TrackType == Track.Type.SpawnPoint && ahead.Occupied)
						{
							double detentionIndication = (double)(this.On.Length - this.Distance - this.Length - 10);
							this.profile.Add(detentionIndication, 0, ahead.FriendlyName);
						}
					}
				}
				#endregion

				#region track speeds

				// these are the train bound orientated distances...
				distance = (double)(this.on.Length - this.Distance - this.Length);
				// For On.Last this stays the head gap; each later track adds its own length, so
				// each limit is placed at that track's far end.
				double trainDistanceAheadOfFrontOfTrain = distance;

				ConsistQueue theQueue = ConsistQueue.Merge(On, Ahead);

				// For each track from On.Last, speed becomes the lowest MaxSpeed over it and the
				// following tracks, up to the first one carrying a signal or section in this
				// direction; the inner loop ends there either way. The outer loop ends, without an
				// entry for the current track, once the next track is a block section.
				for (int i = this.On.Count - 1; i < theQueue.Count; i++)
				{
					Track query = theQueue[i];
					double speed = (query.MaxSpeed / 3.6); // in m/s

					if (i > this.On.IndexOf(this.On.Last))
					{
						trainDistanceAheadOfFrontOfTrain += query.Length;
					}

					if (i + 1 < theQueue.Count)
					{
						if (theQueue[i + 1].IsBlockSection)
						{
							break;
						}
					}

					Signal signalByEscalation = null;

					for (int d = i + 1; d < theQueue.Count; d++)
					{
						Track peek = theQueue[d];
						if (peek.MaxSpeed / 3.6 < speed)
						{
							speed = peek.MaxSpeed / 3.6;
						}

						signalByEscalation = (CurrentDirection == Direction.Left) ? peek.LeftSignal : peek.RightSignal;
						if (signalByEscalation != null)
						{
							if (!signalByEscalation.IsProceed) break;
							break;
						}
						else
						{
							Section section = peek.Section(CurrentDirection);
							if (section != null)
							{
								Track query2 = (CurrentDirection == Direction.Left) ? section.Tracks[section.Tracks.Count - 1] : section.Tracks[0];
								if (query2.Occupied) break;
								break;
							}
						}
					}
					// Entries are added only when the limit is at or below CurrentSignalSpeed
					// (both in m/s), and are converted back by multiplying by 3.6 for the profile.
					if (speed <= CurrentSignalSpeed)
					{
						this.profile.Add(trainDistanceAheadOfFrontOfTrain, speed * 3.6, query.Description);
					}
				}
				#endregion

				#region distance to next signal
				if (this.On.Count > 0)
				{
					// temp holds On.Last and then Ahead, so index 0 is the head track and index 1
					// the first track ahead.
					ConsistQueue temp = new ConsistQueue();
					temp.Enqueue(this.On.Last);
					temp.Enqueue(this.Ahead);

					Track on = temp[0];
					Track ahead = null;
					if (this.Ahead.Count > 0)
					{
						ahead = this.Ahead.First;
					}

					double distanceBetweenTrainHeadAndSignalOrBlockBoundary = (double)(this.on.Length - this.distance - this.Length);

					if (on != null && ahead != null)
					{
						// When either side of the head track's end is a block section, that
						// boundary acts as the next signal: 0 if the ahead track is occupied,
						// otherwise its MaxSpeed, with the over-next speed looked up beyond.
						if (on.IsBlockSection && ahead.IsBlockSection)
						{
							if (distanceBetweenTrainHeadAndSignalOrBlockBoundary < low)
							{
								low = distanceBetweenTrainHeadAndSignalOrBlockBoundary;

								if (ahead.Occupied)
								{
									this.nextSignalTargetSpeed = 0;
									this.OverNextSignalTargetSpeed = 0;
								}
								else
								{
									this.nextSignalTargetSpeed = ahead.MaxSpeed;
									DoTrainControlLookAheadForOverNextSignal(temp, ref overNextSignalTargetSpeed);
								}
							}
						}
						else if (on.IsBlockSection && !ahead.IsBlockSection)
						{
							if (distanceBetweenTrainHeadAndSignalOrBlockBoundary < low)
							{
								low = distanceBetweenTrainHeadAndSignalOrBlockBoundary;

								if (ahead.Occupied)
								{
									this.nextSignalTargetSpeed = 0;
									this.OverNextSignalTargetSpeed = 0;
								}
								else
								{
									this.nextSignalTargetSpeed = ahead.MaxSpeed;
									DoTrainControlLookAheadForOverNextSignal(temp, ref overNextSignalTargetSpeed);
								}
							}
						}
						else if (!on.IsBlockSection && ahead.IsBlockSection)
						{
							if (distanceBetweenTrainHeadAndSignalOrBlockBoundary < low)
							{
								low = distanceBetweenTrainHeadAndSignalOrBlockBoundary;

								if (ahead.Occupied)
								{
									this.nextSignalTargetSpeed = 0;
									this.OverNextSignalTargetSpeed = 0;
								}
								else
								{
									this.nextSignalTargetSpeed = ahead.MaxSpeed;
									DoTrainControlLookAheadForOverNextSignal(temp, ref overNextSignalTargetSpeed);
								}
							}
						}
						else 
						{
							// Between non-block tracks, a boundary track's own signal sets the
							// next speed from its aspect; without one, or on an interior track,
							// the look-ahead helpers search further.
							if (on.TrackType == Track.Type.Boundary)
							{
								Signal signalOnTrack = on.Signal(CurrentDirection);
								if (signalOnTrack != null)
								{
									if (distanceBetweenTrainHeadAndSignalOrBlockBoundary < low)
									{
										low = distanceBetweenTrainHeadAndSignalOrBlockBoundary;

										if (signalOnTrack.IsProceed)
										{
											if (signalOnTrack.SignalAspect == Signal.VisualAspect.TurnedDownProceed)
											{
												this.nextSignalTargetSpeed = 30;
												this.OverNextSignalTargetSpeed = 0;
											}
											else
											{
												this.nextSignalTargetSpeed = signalOnTrack.TargetSpeed;
												DoTrainControlLookAheadForOverNextSignal(temp, ref overNextSignalTargetSpeed);
											}
										}
										else
										{
											this.nextSignalTargetSpeed = 0;
											this.OverNextSignalTargetSpeed = 0;
										}
									}
								}
								else
								{
									// Signal isn't immediately ahead, so look for the next signal on the track ahead.
									DoTrainControlLookAheadForFirstSignal(temp, ref low, ref nextSignalTargetSpeed);
									DoTrainControlLookAheadForOverNextSignal(temp, ref overNextSignalTargetSpeed);
								}
							}
							else if (on.TrackType == Track.Type.Interior)
							{
								// Trains being at an unsignalised interior platform entry. 
								// Find the first signal after the entry point.
								DoTrainControlLookAheadForFirstSignal(temp, ref low, ref nextSignalTargetSpeed);
								DoTrainControlLookAheadForOverNextSignal(temp, ref overNextSignalTargetSpeed);
							}
						}
					}
					else
					{
						if (on.TrackType == Track.Type.Boundary)
						{
							Signal signalOnTrack = on.Signal(CurrentDirection);
							if (signalOnTrack != null)
							{
								if (distanceBetweenTrainHeadAndSignalOrBlockBoundary < low)
								{
									low = distanceBetweenTrainHeadAndSignalOrBlockBoundary;

									if (signalOnTrack.IsProceed)
									{
										if (signalOnTrack.SignalAspect == Signal.VisualAspect.TurnedDownProceed)
										{
											this.nextSignalTargetSpeed = 30;
											this.OverNextSignalTargetSpeed = 0;
										}
										else
										{
											this.nextSignalTargetSpeed = signalOnTrack.TargetSpeed;
											DoTrainControlLookAheadForOverNextSignal(temp, ref overNextSignalTargetSpeed);
										}
									}
									else 
									{ 
										this.nextSignalTargetSpeed = 0;
										this.OverNextSignalTargetSpeed = 0;
									}
								}
							}
						}
            
						else if (on.TrackType == Track.Type.SpawnPoint)
						{
							// With no track ahead, a spawn point imposes no boundary and passes
							// its MaxSpeed through.
							low = int.MaxValue;
							this.nextSignalTargetSpeed = on.MaxSpeed;
							this.OverNextSignalTargetSpeed = on.MaxSpeed;
						}
						else
						{
							// Any other track with nothing ahead is treated as a stop at its end.
							this.nextSignalTargetSpeed = 0;
							low = distanceBetweenTrainHeadAndSignalOrBlockBoundary;
							this.nextSignalTargetSpeed = 0;
						}
					}
				}
				// DistanceToNextSignal is set before NextSignalTargetSpeed, so its HasPassedSignal
				// latch reads the speed just computed.
				this.DistanceToNextSignal = low;
				this.NextSignalTargetSpeed = nextSignalTargetSpeed;
				#endregion

				#region Consist ahead object calculation is super important, objects or marks (visual reminders)
				DriverSees defaultDs;
				{
					defaultDs = new DriverSees();
				}
				// Occupation counts only when an occupied block set obj; the other three need only
				// a distance.
				bool seenStation = station.distance > -1;
				bool seenSignal = signal.distance > -1;
				bool seenConsist = rv.distance > -1;
				bool seenOccupation = (occupied.distance > -1 && occupied.obj != null);

				// Candidates are checked in the order consist, signal, occupation, marker, using
				// strict less-than, so on equal distances the earlier one wins.
				double dotLeastDistance = double.MaxValue;
				object dotRolling = null;

				#region consist ahead
				if (seenConsist)
				{
					if (rv.distance < dotLeastDistance)
					{
						dotRolling = rv.obj;
						dotLeastDistance = rv.distance;

					}
					// The Observed strings are display text, rebuilt on every read whether or not
					// anything is seen.
					this.ObservedConsist = (dotRolling as Consist) + " Distance: " + rv.distance.ToString("N");
				}
				else
				{
					this.ObservedConsist = "-- none --";
				}
				#endregion

				#region next signal
				if (seenSignal)
				{
					if (signal.distance < dotLeastDistance)
					{
						dotRolling = signal.obj;
						dotLeastDistance = signal.distance;

					}
					this.ObservedSignal = (signal.obj as Signal) + " Distance: " + signal.distance.ToString("N");
					this.signalAhead = signal.obj as Signal;
				}
				else
				{
					this.ObservedSignal = "-- none --";
					this.signalAhead = null;
				}
				#endregion

				#region next section occupation
				if (seenOccupation)
				{
					if (occupied.distance < dotLeastDistance)
					{
						dotRolling = occupied.obj;
						dotLeastDistance = (double)occupied.distance;
					}
					this.ObservedBlockOccupation = (occupied.obj as Track) + " Distance: " + occupied.distance.ToString("N");
				}
				else
				{
					this.ObservedBlockOccupation = "-- none --";
				}
				#endregion

				#region next platform
				if (seenStation)
				{
					MovementMarker mmReason = (MovementMarker)station.obj;
					// A marker adds its stop to the profile only when it is the nearest object.
					if (station.distance < dotLeastDistance)
					{
						dotRolling = station.obj;
						dotLeastDistance = station.distance;
						this.profile.Add(dotLeastDistance, 0, mmReason.reason.ToString());
					}
					this.ObservedMarker = mmReason.reason + " Distance: " + station.distance.ToString("N");
				}
				else
				{
					this.ObservedMarker = "-- none --";
				}
				#endregion

				// With nothing seen, the result has distance double.MaxValue and a null object.
				defaultDs.distance = dotLeastDistance;
				defaultDs.obj = dotRolling;
				return defaultDs;
				#endregion
			}
		}
	
		/// <summary>
		/// Walks temp from the head track, counting trainHead from the head gap and adding each
		/// track's length after checking it. The first signal or block-section transition found
		/// while trainHead is below the current minimum lowers that minimum and sets
		/// this.nextSignalTargetSpeed. Example: gap 40, On.Last 100 and a signal on temp[1] give
		/// 140.
		/// </summary>
		private void DoTrainControlLookAheadForFirstSignal(ConsistQueue temp, ref double tempDistanceToSignalOrBlockBoundary, ref int nextSignalTargetSpeed)
		{
			if (temp != null)
			{
				double trainHead = (double)(this.On.Length - this.distance - this.Length);

				for (int indexOfSearch = 0; indexOfSearch < temp.Count; indexOfSearch++)
				{
					Signal sig = temp[indexOfSearch].Signal(CurrentDirection);
				
					if (sig != null)
					{
						// A signal ends the loop after updating; a block transition updates but
						// lets the loop continue.
						if (trainHead < tempDistanceToSignalOrBlockBoundary)
						{
							tempDistanceToSignalOrBlockBoundary = trainHead;
							if (sig.IsProceed)
							{
								if (sig.SignalAspect == Signal.VisualAspect.TurnedDownProceed)
								{
									this.nextSignalTargetSpeed = 30;
								}
								else
								{
									this.nextSignalTargetSpeed = sig.TargetSpeed;
								}
								break;
							}
							else
							{
								this.nextSignalTargetSpeed = 0;

                                break;
							}
						}
					}
					else if (indexOfSearch + 1 < temp.Count)
					{
						Track on = temp[indexOfSearch];
						Track ahead = temp[indexOfSearch + 1];

						if (on.IsBlockSection && ahead.IsBlockSection)
						{
							if (trainHead < tempDistanceToSignalOrBlockBoundary)
							{
								tempDistanceToSignalOrBlockBoundary = trainHead;
								if (ahead.Occupied)
								{
									this.nextSignalTargetSpeed = 0;
								}
								else
								{
									this.nextSignalTargetSpeed = ahead.MaxSpeed;
								}
							}
						}
						else if (on.IsBlockSection && !ahead.IsBlockSection)
						{
							if (trainHead < tempDistanceToSignalOrBlockBoundary)
							{
								tempDistanceToSignalOrBlockBoundary = trainHead;
								if (ahead.Occupied)
								{
									this.nextSignalTargetSpeed = 0;
								}
								else
								{
									this.nextSignalTargetSpeed = ahead.MaxSpeed;
								}
							}
						}
						else if (!on.IsBlockSection && ahead.IsBlockSection)
						{
							if (trainHead < tempDistanceToSignalOrBlockBoundary)
							{
								tempDistanceToSignalOrBlockBoundary = trainHead;
								if (ahead.Occupied)
								{
									this.nextSignalTargetSpeed = 0;
								}                               
								else
								{
									this.nextSignalTargetSpeed = ahead.MaxSpeed;
								}
							}
						}
					}
					trainHead += temp[indexOfSearch].Length;
				}
			}
		}

		/// <summary>
		/// Starts at index 1, skipping the head track, and takes the first signal or block-section
		/// transition found. Proceed gives TargetSpeed (30 for TurnedDownProceed), a stop aspect
		/// gives 0, and a transition gives 0 if the far track is occupied, otherwise its MaxSpeed.
		/// If nothing is found, this.overNextSignalTargetSpeed keeps its old value.
		/// </summary>
		private void DoTrainControlLookAheadForOverNextSignal(ConsistQueue temp, ref int overNextSignalTargetSpeed)
		{
            if (temp != null)
            {
			    if (temp.Count > 1)
			    {
				    for (int indexOfSearch = 1; indexOfSearch < temp.Count; indexOfSearch++)
				    {
					    Signal sig = temp[indexOfSearch].Signal(CurrentDirection);

					    if (sig != null)
					    {
						    if (sig.IsProceed)
						    {
							    if (sig.SignalAspect == Signal.VisualAspect.TurnedDownProceed)
							    {
								    this.overNextSignalTargetSpeed = 30;
								    break;
							    }
							    else
							    {
								    this.overNextSignalTargetSpeed = sig.TargetSpeed;
								    break;
							    }
						    }
						    else
						    {
							    this.overNextSignalTargetSpeed = 0;
							    break;
						    }
					    }
					    else if (indexOfSearch + 1 < temp.Count)
					    {
						    Track first = temp[indexOfSearch];
						    Track last = temp[indexOfSearch + 1];

						    if (first.IsBlockSection && last.IsBlockSection)
						    {
							    if (last.Occupied)
							    {
								    this.overNextSignalTargetSpeed = 0;
							    }
							    else
							    {
								    this.overNextSignalTargetSpeed = last.MaxSpeed;
							    }
							    break;
						    }
						    else if (first.IsBlockSection && !last.IsBlockSection)
						    {
							    if (last.Occupied)
							    {
								    this.overNextSignalTargetSpeed = 0;
							    }
							    else
							    {
								    this.overNextSignalTargetSpeed = last.MaxSpeed;
							    }
							    break;
						    }
						    else if (!first.IsBlockSection && last.IsBlockSection)
						    {
							    if (last.Occupied)
							    {
								    this.overNextSignalTargetSpeed = 0;
							    }
							    else
							    {
								    this.overNextSignalTargetSpeed = last.MaxSpeed;
							    }
							    break;
						    }
					    }
				    }
			    }
            }
		}
		
        /// <summary>
        /// Deoccupies each occupied track before dequeuing it, then unloads. Any exception from
        /// Unload is caught, so Terminated is still set when unloading fails.
        /// </summary>
        internal void Kill()
		{
			while (on.Count > 0)
			{
				on.First.Deoccupy();
				on.Dequeue();
			}
			try
			{
				Unload();
			}
			catch { }
			this.Terminated = true;
		}
	}
}
