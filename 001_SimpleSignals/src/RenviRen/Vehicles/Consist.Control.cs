using System;
using System.Collections.Generic;
using Common.Helpers;
using SalaryValues = SimpleSignals.GamePlay.Salary.SalaryValues;
using SimpleSignals.Infrastructure;
using SimpleSignals.MovementOrders;

namespace SimpleSignals.Vehicles
{
	public partial class Consist
	{
		////Determines which actions a train should take and then acts on those decisions.
		public bool Update(DateTime currentSimTime)
		{
			//While the normal interval is 1000ms, the player can get a higher 
			//timing resolution if they alt-tab, letting interval be much less.
			//They can also slow down the simulation with timing control, letting interval be much more.  
			//In either case, use this lastupdate to make sure the train moves with appropriate real time.
			if (LastUpdate == DateTime.MinValue) { LastUpdate = currentSimTime; }

			//Prepared orders are handed over once their time has come and the train has a driver.
			//With the expert setting, the train must also be stopped.
			if (TimeToTransferPreparedOrders < simulation.timer.Now && HasDriver)
			{
				// With the expert setting, orders wait while the train moves. Speed below 1 counts
				// as stopped, so a train still creeping at a fraction of a unit receives them.
				if ((bool)simulation.Settings["TRAINMUSTBESTOPPEDTOGETORDERSEXPERT"])
				{
					if (Speed < 1)
					{
						TransferDelayedOrders();
					}
				}
				else
				{
					TransferDelayedOrders();
				}

			}


			#region Checking preconditions for movement
			////Checking to see if there are any waiting orders before the train should move.

			////The first precondition for movement is that the train has been officially 
			////cleared to depart by its dispatcher and that the cleared time is not in the
			////future.
			bool ShouldMove = true;
			// Each check below can only clear ShouldMove. A later check cannot undo an earlier
			// veto, except the dispatcher branch further down, which can set it back to true.
			if (TimeOut > currentSimTime) { ShouldMove = false; }

			////The second precondition is that the train must have a driver.
			if (!HasDriver) { ShouldMove = false; }

			////The third is that the train must have some propulsion in it.
			if (vehicles.FindAllPowerInTrain() == 0) { ShouldMove = false; }

			////The fourth precondition is that a stopped train must have reached its station
			////departure time, unless its current order lets it continue.
			bool OrderToContinueMove = false;

			if (CurrentOrders.Count > 0)
			{
				// Only the first order is asked whether it lets a train stopped before its
				// departure time move on.
				OrderToContinueMove = CheckOrder(CurrentOrders.First.Value);
			}

			if (Speed == 0)
			{
				if (vehicles.IsPassengerTrain())
				{
					// Passenger trains are held only on a real platform. Other trains are held by
					// StationDepartTime wherever they stand.
					if (StationDepartTime > currentSimTime && On.First.IsRealPlatform && !OrderToContinueMove)
					{
						ShouldMove = false;
					}
				}
				else
				{
					if (StationDepartTime > currentSimTime && !OrderToContinueMove)
					{
						ShouldMove = false;
					}
				}
			}

			////Call dispatcher for departure approval
			if (TimeToCallReadyForDeparture < currentSimTime && !DepartureApproved)
			{
				// Once its call time has passed, the train stays held until departure is approved.
				// The call goes out only if the driver is not already talking and sees no train
				// ahead before the first signal.
				ShouldMove = false;
				if (!DriverCommunication)
				{
					if (!ISeeATrainAheadBeforeFirstSignal)
					{
						CallDispatcherReadyForDeparture();
					}
					else
					{
						// A train that sees a train ahead before the first signal moves without
						// calling in. This overrides any earlier veto.
						ShouldMove = true;
					}
				}
			}
			////Warn once if a route was set for a train that has not yet reported ready.
			else if (TimeToCallReadyForDeparture > currentSimTime && TimeToCallReadyForDeparture < DateTime.MaxValue
				&& On.Last.Signal(CurrentDirection) != null && On.Last.Signal(CurrentDirection).IsProceed
				&& !WarnOnceSetRouteBeforeReady && TrackClearUntil(On.Last.Signal(CurrentDirection)))
			{
				// WarnOnceSetRouteBeforeReady makes this warning and the salary penalty happen
				// once per train, not on every tick.
				string warning = StringHelper.MacroReplace(simulation.Loc.Get(85), StringHelper.Macro("TRAIN", ID));
				simulation.EndWarning(simulation.Loc.Get(19, "Oh No!"), simulation.Loc.Get(17, "OK"), warning);
				WarnOnceSetRouteBeforeReady = true;
				simulation.salary.Update(SalaryValues.RouteSetForUnReadyTrain);
			}
			#endregion

			////Start Move
			if (ShouldMove)
			{
				#region Doing the train's whistle handling
				////Train Whistle Handling
				Signal signalForWhistle;

				if (TimeToBlowTrainWhistle < simulation.timer.Now && Speed == 0 && this.Vehicles.First.IsSteamLoco)
				{
					signalForWhistle = On.Last.Signal(CurrentDirection);
					if (signalForWhistle != null)
					{
						if (signalForWhistle.DistanceFromSignalBox < 3000)
						{
							simulation.soundManager.Play2D("steamwhistle", simulation.SignalSoundLocation(signalForWhistle));
						}
					}
					// MaxValue disarms the whistle, so it sounds at most once per arming. It is
					// disarmed even when no signal was close enough to play the sound.
					TimeToBlowTrainWhistle = DateTime.MaxValue;
				}
				#endregion

				#region Clearing SignalAheadOfPlatform variable
				//Clearing the wait for the SignalAheadOfPlatform only if it shows a proceed aspect.
				//The variable itself is cleared every time.

				if (SignalAheadOfPlatform != null && SignalAheadOfPlatform.IsProceed)
				{
					waitForSignalAheadOfPlatform = false;
				}

				// The signal is re-found on every tick. The wait flag stays set until a tick sees
				// that signal at proceed.
				SignalAheadOfPlatform = null;
				#endregion

				#region Determining the queue of available tracks ahead

				///Determine the queue of available tracks ahead
				Ahead.Flush();
				Track trackOnTrainEnd = On.Last;
				Section onSection = trackOnTrainEnd.Section(CurrentDirection);
				if (onSection == null)
				{
					//No section ahead; use the block section the track belongs to.
					if (trackOnTrainEnd.IsBlockSection)
					{
						// Moving right walks the block forward from the track after the train end.
						// Moving left walks it backward. Either way the block's far end track is
						// added last.
						int indexOfTrackInBlock = trackOnTrainEnd.BlockSection.Tracks.IndexOf(trackOnTrainEnd);
						Section blockSection = trackOnTrainEnd.BlockSection;
						//Moving right, the tracks ahead are the following items in the block.
						if (CurrentDirection == Direction.Right)
						{
							for (int i = indexOfTrackInBlock + 1; i < blockSection.Tracks.Count; i++)
							{
								Ahead.Enqueue(blockSection.Tracks[i]);
							}

							Ahead.Enqueue(blockSection.Right);

						}
						//Moving left, the tracks ahead are the previous items in the block.
						else
						{
							for (int i2 = indexOfTrackInBlock - 1; i2 >= 0; i2--)
							{
								Ahead.Enqueue(blockSection.Tracks[i2]);
							}

							Ahead.Enqueue(blockSection.Left);

						}
					}
				}

				else
				{
					if (CurrentDirection == Direction.Right)
					{
						for (int i = 0; i < onSection.Tracks.Count; i++)
						{
							Ahead.Enqueue(onSection.Tracks[i]);
						}

						Ahead.Enqueue(onSection.Right);

					}
					else
					{
						for (int i = onSection.Tracks.Count - 1; i >= 0; i--)
						{
							Ahead.Enqueue(onSection.Tracks[i]);
						}

						Ahead.Enqueue(onSection.Left);

					}
				}

				if (ahead.Count > 0)
				{
					trackOnTrainEnd = ahead.Last;
				}
				else
				{
					trackOnTrainEnd = on.Last;
				}

				if (!WaitingOnStack)
				{
					// Beyond the section, the chain of next tracks is followed until it ends. A
					// train waiting on the stack skips this so that only the explicit access
					// tracks are added.
					while (trackOnTrainEnd.HasNext(CurrentDirection))
					{
						trackOnTrainEnd = trackOnTrainEnd.Next(CurrentDirection);
						ahead.Enqueue(trackOnTrainEnd);////Extending the front of the train off the end of the track it's on .. 
					}
				}

				//This section added for explicit use of the stack references by trains
				//waiting to access the stack.

				if (WaitingOnStack)
				{
					Track nextTrack = trackOnTrainEnd.GetNext(CurrentDirection, this);
					if (nextTrack != null)
					{
						ahead.Enqueue(nextTrack);
						// Two tracks are queued: the track the stack gives this train and the one
						// after it. When no next track exists, only the stack access track of the
						// train's own track is queued.
						ahead.Enqueue(nextTrack.Next(CurrentDirection));
					}
					else
					{
						if (on.Last.MemberOfStack != null)
						{
							ahead.Enqueue(on.Last.MemberOfStack.Access);
						}
					}
				}


				//Check to see if there is a stop signal in the ahead list; if so, truncate the ahead
				//list past that stop signal.  This section added because when the train
				//is running in a loop, there is track ahead of the train trying to extend
				//itself past its own stop signals.  This causes problems at stations.
				int TruncateIndex = -1;
				// TruncateIndex ends at the index of the first track carrying a stop signal. With
				// no stop signal it ends at Count - 1, so nothing is cut. For example, 5 tracks
				// with a stop at index 2 keep indexes 0, 1 and 2.
				for (int i = 0; i < Ahead.Count; i++)
				{
					TruncateIndex++;
					Track nextTrack = Ahead[i];
					if (nextTrack.Signal(CurrentDirection) != null && nextTrack.Signal(CurrentDirection).IsStop)
					{
						break; //Found a stop signal stop adding track.
					}
				}

				// When Ahead is empty the loop never runs and TruncateIndex stays at -1, so this
				// block is skipped.
				if (TruncateIndex < Ahead.Count && TruncateIndex >= 0)
				{
					ConsistQueue temp = new ConsistQueue();
					// SubLength reads from a copy because Ahead is flushed before it is refilled.
					temp.Enqueue(Ahead); //Pack the consist for safe modification.

					Ahead.Flush();
					//Keep the track up to and including the stop signal.
					Ahead.Enqueue(ConsistQueue.SubLength(temp, 0, TruncateIndex + 1));
				}

				//Check to see if the train is trying to move off the end of wrong
				//line track after disabling route on a set route.
				if (On.Last.Signal(CurrentDirection) != null && On.Last.Signal(CurrentDirection).IsStop
					&& Ahead.Count > 0)
				{
					// When the signal on the train's own front track is at stop, the train gets no
					// track ahead at all.
					Ahead.Flush();
				}

				#endregion

				#region Checking for commanded turnaround action

				////Merge in the On and Ahead into a new queue for use in movement handling.
				ConsistQueue All = ConsistQueue.Merge(On, Ahead);

				//********************Turn around processing begins here.****************//

				////If the train has reached a buffer on which no turnaround is planned yet,
				////add a turnaround order at the front of the train's CurrentOrders list.

				if (All.Count > 0 && IsBuffer(All.Last) && !TurnAroundOccursOn(All.Last) && On.Last == All.Last)
				{
					string station = simulation.StationOfTrack(All.Last);
					TurnaroundOrder order;
					// -1 is used for each field that this buffer turnaround does not provide.
					order = new TurnaroundOrder(-1, -1, ID, All.Last.Description, station, -1);
					if (All.Last.MemberOfStack != null)
					{
						// A buffer that belongs to a stack reverses by stack rules. Anywhere else
						// the train moves to the end before reversing.
						order.StackTurnAround = true;
					}
					else
					{
						order.MoveToEnd = true;
					}
					// AddFirst puts the turnaround ahead of every other order, so it is the one
					// acted on first.
					CurrentOrders.AddFirst(order);

				}
				#endregion

				#region "Creating the ConsistQueue PlatformForStash"

				////Create a consist that represents only the platform track pieces that should
				////be used to create platform markers.

				ConsistQueue PlatformForStash;
				Track platform;
				int numPlatform = -1;
				Platform currentPlatform = null;

				ConsistQueue MovementSection = new ConsistQueue();
				MovementSection.Enqueue(On);
				MovementSection.Enqueue(Ahead);

				PlatformForStash = new ConsistQueue();

				///Starting at the point where the train is currently, add each platform track piece
				///of the same platform until the platform ends or a stop signal is reached.

				for (int i = On.Count - 1; i < MovementSection.Count; i++) ///Starts where the train front is and iterates over the track ahead
				{
					platform = MovementSection[i];

					if (IsValidStop(platform) && StopsAtThisStation(platform.Platform.Station))
					{
						// The first matching platform fixes the platform number. Tracks of any
						// other number end the collection.
						if (numPlatform == -1)
						{
							numPlatform = platform.Platform.Number;
						}
						if (platform.Platform.Number != numPlatform)
						{
							break;
						}
						else
						{
							Track nextPlatformTrack = platform.Next(CurrentDirection);
							if (nextPlatformTrack == null)
							{
								//Reached end of the line.
								PlatformForStash.Enqueue(platform);
								currentPlatform = platform.Platform;
								break;
							}

							if (!nextPlatformTrack.HasPlatform)

							{   //No Platform or wrong platform
								// The last track of a platform is collected only if it is Normal
								// track. Other track types end the run without being added.
								if (platform.TrackType == Track.Type.Boundary)
								{

									PlatformForStash.Enqueue(platform);
									currentPlatform = platform.Platform;

								}
								break;
							}

							if (nextPlatformTrack.Platform.Number == numPlatform)
							{

								PlatformForStash.Enqueue(platform);
								currentPlatform = platform.Platform;
								Signal signalOnPlatformTrack = platform.Signal(CurrentDirection);
								if (signalOnPlatformTrack != null)
								{
									// A stop signal on a platform track ends the run after that
									// track is added, so the stop is never placed beyond it.
									if (signalOnPlatformTrack.IsStop)
									{
										break;
									}
								}
							}
							else
							{

								//No Platform or wrong platform
								if (platform.TrackType == Track.Type.Boundary)
								{

									PlatformForStash.Enqueue(platform);
									currentPlatform = platform.Platform;

								}
								break;
							}



						}
					}
				}




				// The cache keeps the longest run seen for each platform, because the visible run
				// shrinks as track ahead is consumed. A shorter run replaces the cached one only
				// when it ends on a different track, which means the layout ahead has changed.
				if (PlatformForStash.Count > 0 && currentPlatform != null)
				{
					if (PlatformCache.ContainsKey(currentPlatform))
					{

						ConsistQueue cachedPlatformForStash = PlatformCache[currentPlatform];
						if (PlatformForStash.Count > cachedPlatformForStash.Count)
						{

							PlatformCache[currentPlatform] = PlatformForStash;
						}
						else if (PlatformForStash.Count < cachedPlatformForStash.Count)
						{

							if (PlatformForStash.Last != cachedPlatformForStash.Last)
							{
								PlatformCache[currentPlatform] = PlatformForStash;
							}
						}
					}
					else
					{
						PlatformCache.Add(currentPlatform, PlatformForStash);
					}

					// From here on, the cached run is used even when this tick saw fewer tracks.
					PlatformForStash = PlatformCache[currentPlatform];
				}
				#endregion

				#region Create a platform stop for an available platform

				///Create the stop: a movement marker at the preferred distance along the single
				///platform track piece in PlatformForStash.

				if (PlatformForStash.Count == 1)
				{
					// Marker distances are measured from the track start and stay clear of the
					// signal margins at each end. For example, with a 200 long track,
					// DistanceSignalLeft 20 and DistanceSignalRight 30, the operational length is
					// 150. A right-preferred stop moving right gives 150 + 20 - 10 = 160.
					platform = PlatformForStash.Peek();

					int platformDistSigLeft = platform.Platform.DistanceSignalLeft;
					int platformDistSigRight = platform.Platform.DistanceSignalRight;
					int platformOperationalLength =
						platform.Length - platformDistSigLeft - platformDistSigRight;

					if (platform.Platform.PreferredStop == PreferredPlatformStop.Right)
					{
						if (CurrentDirection == Direction.Right)
						{
							AddPlatformMarker(platform,
							                  platformOperationalLength + platformDistSigLeft - 10,
							                  platform.Platform);
						}
						else
						{
							// Length + 10 is the train plus a 10 margin. If that does not fit, the
							// fallback marker is placed 10 short of the far operational edge
							// instead.
							if (Length + 10 <= platformOperationalLength)
							{
								AddPlatformMarker(platform, (int) Length + platformDistSigRight + 10,
								                  platform.Platform);
							}
							else
							{
								//Back the train out
								AddPlatformMarker(platform,
								                  platformOperationalLength + platformDistSigRight - 10,
								                  platform.Platform);
							}
						}
					}

					if (platform.Platform.PreferredStop == PreferredPlatformStop.Middle)
					{
						if (CurrentDirection == Direction.Left)
						{
							if (Length + 10 <= platformOperationalLength)
							{
								// The free space is centred around the train. For example, an
								// operational length of 150 and a train length of 100 give (150 -
								// 10 - 100) / 2 = 20, then 20 + 100 + 30 = 150 from the start when
								// moving left.
								int stopAt =
									(int)
									((platformOperationalLength - 10d - Length)/2 + Length +
									 platformDistSigRight);
								AddPlatformMarker(platform, stopAt, platform.Platform);
							}
							else
							{
								AddPlatformMarker(platform,
								                  platformOperationalLength + platformDistSigRight - 10,
								                  platform.Platform);
							}
						}
						else
						{
							if (Length + 10 <= platformOperationalLength)
							{
								int stopAt =
									(int)
									((platformOperationalLength - 10d - Length)/2 + Length +
									 platformDistSigLeft);
								AddPlatformMarker(platform, stopAt, platform.Platform);
							}
							else
							{
								AddPlatformMarker(platform,
								                  platformOperationalLength + platformDistSigRight - 10,
								                  platform.Platform);
							}
						}
					}

					if (platform.Platform.PreferredStop == PreferredPlatformStop.Left)
					{
						if (CurrentDirection == Direction.Left)
						{
							AddPlatformMarker(platform,
							                  platformOperationalLength + platformDistSigLeft,
							                  platform.Platform);
						}
						else
						{
							if (Length + 10 <= platformOperationalLength)
							{
								AddPlatformMarker(platform, (int) Length + platformDistSigLeft + 10,
								                  platform.Platform);
							}
							else
							{
								//Back the train out
								AddPlatformMarker(platform,
								                  platformOperationalLength + platformDistSigLeft + 10,
								                  platform.Platform);
							}
						}
					}
				}

				#endregion

				#region Create a platform stop for multiple platform tracks
				///If more than one station track is needed to fit, 
				///then PlatformForStash.Count is greater than 1.

				else if (PlatformForStash.Count > 1)
				{
					int platformDistSigLeft;
					int platformDistSigRight;
					// Which end track supplies each signal margin depends on direction, because
					// PlatformForStash is ordered in travel order.
					if (CurrentDirection == Direction.Left)
					{
						platformDistSigLeft = PlatformForStash.Last.Platform.DistanceSignalLeft;
						platformDistSigRight = PlatformForStash.First.Platform.DistanceSignalRight;
					}
					else
					{
						platformDistSigLeft = PlatformForStash.First.Platform.DistanceSignalLeft;
						platformDistSigRight = PlatformForStash.Last.Platform.DistanceSignalRight;
					}

					// The operational length spans the whole run of tracks, minus the margin at
					// each end.
					int platformOperationalLength =
						(int) Math.Round(PlatformForStash.Length - platformDistSigLeft -
						                 platformDistSigRight);

					if (currentPlatform.PreferredStop == PreferredPlatformStop.Right)
					{
						if (CurrentDirection == Direction.Right)
						{
							// The marker sits on the last track of the run, 10 short of its far
							// signal margin.
							AddPlatformMarker(PlatformForStash.Last,
							                  (int)
							                  (PlatformForStash.Last.Length - platformDistSigRight - 10),
							                  currentPlatform);
						}

						else
						{
							if (Length + 10 <= platformOperationalLength)
							{
								Track theTrackWithTheRightStopPoint = null;
								theTrackWithTheRightStopPoint =
									PlatformForStash.TrackOfDistance(platformDistSigRight,
									                                 Length + 10);
								if (theTrackWithTheRightStopPoint != null)
								{
									int lengthSum = 0;
									int adjustedLengthAtPoint = 0;
									// lengthSum adds up the tracks before the found one.
									// adjustedLengthAtPoint is therefore the distance from the run
									// start to the far end of the found track.
									for (int i = 0; i < PlatformForStash.Count; i++)
									{
										if (PlatformForStash[i] == theTrackWithTheRightStopPoint)
										{
											adjustedLengthAtPoint = theTrackWithTheRightStopPoint.Length + lengthSum;
											break;
										}

										lengthSum += PlatformForStash[i].Length;
									}

									// This converts a run-wide position into an offset on the
									// found track. For example, with tracks of 100 and 120, the
									// second track found, margin 30 and a train length of 150: 120
									// - ((220 - 10) - 30 - 150) = 90.
									int markerDistance =
										(int)
										Math.Floor(theTrackWithTheRightStopPoint.Length -
										           ((adjustedLengthAtPoint - 10d) - platformDistSigRight - Length));

									AddPlatformMarker(theTrackWithTheRightStopPoint, markerDistance, currentPlatform);
								}
							}
							else
							{
								//Back the train out.
								int shortPlatformDistance = 0;
								// Only the left direction reaches this branch, so the left margin
								// is the one used.
								if (CurrentDirection == Direction.Left)
								{
									shortPlatformDistance = platformDistSigLeft;
								}
								else
								{
									shortPlatformDistance = platformDistSigRight;
								}

								AddPlatformMarker(PlatformForStash.Last,
								                  (int) (PlatformForStash.Last.Length - 10 - shortPlatformDistance),
								                  currentPlatform);
							}
						}
					}

					if (currentPlatform.PreferredStop == PreferredPlatformStop.Left)
					{
						if (CurrentDirection == Direction.Left)
						{
							AddPlatformMarker(PlatformForStash.Last,
							                  (int)
							                  (PlatformForStash.Last.Length - platformDistSigLeft - 10),
							                  currentPlatform);
						}
						else
						{
							if (Length + 10 <= platformOperationalLength)
							{
								Track theTrackWithTheRightStopPoint = null;
								theTrackWithTheRightStopPoint =
									PlatformForStash.TrackOfDistance(platformDistSigLeft, Length + 10);
								if (theTrackWithTheRightStopPoint != null)
								{
									int lengthSum = 0;
									int adjustedLengthAtPoint = 0;
									for (int i = 0; i < PlatformForStash.Count; i++)
									{
										if (PlatformForStash[i] == theTrackWithTheRightStopPoint)
										{
											adjustedLengthAtPoint = theTrackWithTheRightStopPoint.Length + lengthSum;
											break;
										}

										lengthSum += PlatformForStash[i].Length;
									}

									int markerDistance =
										(int)
										Math.Floor(theTrackWithTheRightStopPoint.Length -
										           ((adjustedLengthAtPoint - 10d) - platformDistSigLeft - Length));

									AddPlatformMarker(theTrackWithTheRightStopPoint, markerDistance, currentPlatform);
								}
							}
							else
							{
								//Back the train out
								AddPlatformMarker(PlatformForStash.Last,
								                  (int) (PlatformForStash.Last.Length - 10 - platformDistSigRight),
								                  currentPlatform);
							}
						}
					}

					if (currentPlatform.PreferredStop == PreferredPlatformStop.Middle)
					{
						if (CurrentDirection == Direction.Left)
						{
							// The half gap is truncated to an int before it is used, so odd gaps
							// lose up to one unit. The search starts at 0 because stopAt already
							// includes the margin.
							int shorterPlatformDistance =
								(int) ((platformOperationalLength - 10d - Length)/2); //Short platform distance
							int stopAt = shorterPlatformDistance + platformDistSigRight + Length;
							Track theTrackWithTheRightStopPoint = null;
							theTrackWithTheRightStopPoint = PlatformForStash.TrackOfDistance(0, stopAt);


							if (theTrackWithTheRightStopPoint != null)
							{
								int lengthSum = 0;
								int adjustedLengthAtPoint = 0;
								for (int i = 0; i < PlatformForStash.Count; i++)
								{
									if (PlatformForStash[i] == theTrackWithTheRightStopPoint)
									{
										adjustedLengthAtPoint = theTrackWithTheRightStopPoint.Length + lengthSum;
										break;
									}

									lengthSum += PlatformForStash[i].Length;
								}

								int markerDistance =
									(int)
									Math.Floor((double) (theTrackWithTheRightStopPoint.Length -
									           ((adjustedLengthAtPoint - shorterPlatformDistance - Length) -
									            platformDistSigRight)));

								AddPlatformMarker(theTrackWithTheRightStopPoint, markerDistance, currentPlatform);
							}
						}
						else
						{
							int shorterPlatformDistance =
								(int) ((platformOperationalLength - 10d - Length)/2); //Short platform distance
							int stopAt = shorterPlatformDistance + platformDistSigLeft + Length;
							Track theTrackWithTheRightStopPoint = null;
							theTrackWithTheRightStopPoint = PlatformForStash.TrackOfDistance(0, stopAt);


							if (theTrackWithTheRightStopPoint != null)
							{
								int lengthSum = 0;
								int adjustedLengthAtPoint = 0;
								for (int i = 0; i < PlatformForStash.Count; i++)
								{
									if (PlatformForStash[i] == theTrackWithTheRightStopPoint)
									{
										adjustedLengthAtPoint = theTrackWithTheRightStopPoint.Length + lengthSum;
										break;
									}

									lengthSum += PlatformForStash[i].Length;
								}

								int markerDistance =
									(int)
									Math.Floor((double) (theTrackWithTheRightStopPoint.Length -
									           ((adjustedLengthAtPoint - shorterPlatformDistance - Length) -
									            platformDistSigLeft)));

								AddPlatformMarker(theTrackWithTheRightStopPoint, markerDistance, currentPlatform);
							}
						}
					}
				}
				#endregion

				#region Handling the second of two possible turnarounds

				// The special pull-forward is instructed only once, when a stopped train's
				// turnaround does not fit. The pre-computation below then runs on every tick.
				if (SpecialPullForwardTurnAround == false && TurnAroundFittingError() && Speed == 0)
				{
					InstructSpecialPullForward();
				}

				PreComputeTurnAround(false);

				#endregion

				#region Determining the driver distance

				// The target is read before DriverSeesConsist refreshes what the driver sees, so
				// this tick acts on the previous observation.
				DriverSees driverDistRet = DriverDistance;

				DriverSeesConsist(profile);
				double driverDist = double.MaxValue;
				if (driverDistRet.obj != null)
				{
					if (driverDistRet.obj is Signal)
					{
						DriverSeesSignal(driverDistRet.obj as Signal);
					}
					driverDist = DriverCalculatesTargetDistance(driverDistRet);

					// Within 0.1 of the target while at a standstill counts as stopped for what is
					// ahead.
					if (Math.Abs(driverDist) < 0.1 && Speed == 0 && (!StoppedForTrain))
					{
						StoppedForTrain = true;
					}

					// Only a track, consist or signal keeps StoppedForTrain set. A signal keeps it
					// only while the next signal or block reads stop.
					if (!(driverDistRet.obj is Track) && !(driverDistRet.obj is Consist)
					    && !(driverDistRet.obj is Signal))
					{
						StoppedForTrain = false;
					}
					else if (!(driverDistRet.obj is Track) && !(driverDistRet.obj is Consist)
					         && (!NextSignalIsSTOP()))
					{
						StoppedForTrain = false;
					}
				}
				else
				{
					StoppedForTrain = false;
				}

				////A proceed signal nearer than the target the driver stopped for releases the train.
				double distanceToSignalAhead = 0;
				object signalAhead = NextSignalAheadOfTrain(ref distanceToSignalAhead);
				// A proceed signal nearer than the target the train stopped for releases it.
				if (signalAhead is Signal && (signalAhead as Signal).IsProceed && StoppedForTrain
				    && distanceToSignalAhead < driverDist)
				{
					StoppedForTrain = false;
				}

				#endregion

				#region Find what the driver can see and determine whether to set the target distance and target speed due to sighting a train ahead

				///Driver sees signals... which signal or block is up ahead?
				///The perceived target speed changes when a different signal or block is seen,
				///when the current speed is above what it shows, or when it comes into view.

				double NextSigDistPerceived = 0;

				object nextSigPerceived = NextSignalAheadOfTrain(ref NextSigDistPerceived);

				// The distance is also shown as text, in metres with one decimal.
				ObservedSignalDistanceIncVisibility = NextSigDistPerceived.ToString("0.0") + "m";
				CurrentDistancePerceived = NextSigDistPerceived;

				if (nextSigPerceived != null)
				{
					if (nextSigPerceived is Signal)
					{
						Signal nextSignalPerceived = nextSigPerceived as Signal;
						if (nextSignalPerceived != CurrentSignalPerceived)
						{
							CurrentSignalPerceived = nextSignalPerceived;
							// TargetSpeed is in km/h. Dividing by 3.6 gives m/s, for example 72
							// km/h becomes 20 m/s.
							double signalSpeed = CurrentSignalPerceived.TargetSpeed/3.6;

							StopIfGoingWrongWay(ref signalSpeed);

							CurrentTargetSpeedPerceived = CurrentSignalPerceived.IsProceed ? signalSpeed : 0;
							ObservedSignalIncVisibility = nextSignalPerceived.Description + " showing " +
								CurrentTargetSpeedPerceived + " km/h";
						}
							//The current speed is greater than the current signal speed.
						else if ((CurrentSignalSpeed >
						          (CurrentSignalPerceived.IsProceed ? CurrentSignalPerceived.TargetSpeed/3.6 : 0)))
						{
							CurrentSignalPerceived = nextSignalPerceived;
							double signalSpeed = CurrentSignalPerceived.TargetSpeed/3.6;

							StopIfGoingWrongWay(ref signalSpeed);

							CurrentTargetSpeedPerceived = CurrentSignalPerceived.IsProceed ? signalSpeed : 0;
							ObservedSignalIncVisibility = nextSignalPerceived.Description + " showing " +
								CurrentTargetSpeedPerceived + " km/h";
						}

						else if (NextSigDistPerceived <
						         Math.Min(CurrentSignalPerceived.VisibleAt,
						                  On.Last.VisibilityGroup.Visibility))
						{
							CurrentSignalPerceived = nextSignalPerceived;
							double signalSpeed = CurrentSignalPerceived.TargetSpeed/3.6;

							StopIfGoingWrongWay(ref signalSpeed);

							CurrentTargetSpeedPerceived = CurrentSignalPerceived.IsProceed ? signalSpeed : 0;
							ObservedSignalIncVisibility = nextSignalPerceived.Description + " showing " +
								CurrentTargetSpeedPerceived + " km/h";
						}
					}
					else
					{
						ObservedSignalIncVisibility = "-- none -- ";
					}

					if (nextSigPerceived is Track) //Block
					{
						Track nextSectPerceived = nextSigPerceived as Track;
						Section blockSection;
						if (CurrentDirection == Direction.Left)
						{
							if (!nextSectPerceived.IsBlockSection)
							{
								//When not in a block.
								blockSection = nextSectPerceived.sectionLeft;
							}
							else
							{
								blockSection = nextSectPerceived.BlockSection;
							}
						}
						else
						{
							if (!nextSectPerceived.IsBlockSection)
							{
								//When not in a block.
								blockSection = nextSectPerceived.sectionRight;
							}
							else
							{
								blockSection = nextSectPerceived.BlockSection;
							}
						}

						// A block reads 0 when the next track in its block is occupied. Otherwise
						// it reads the block's maximum speed.
						Track nextTrackPerceivedInBlock = blockSection.NextTrack(nextSectPerceived, CurrentDirection);

						if (nextSectPerceived != CurrentSectionPerceived)
						{
							CurrentSectionPerceived = nextSectPerceived;
							ObservedBlockSectionIncVisibility = nextSectPerceived.Description + " block signal showing " +
							                                    (nextTrackPerceivedInBlock.Occupied
							                                     	? "0"
							                                     	: blockSection.MaxSpeed.ToString()) + " km/h";
							CurrentTargetSpeedPerceived = nextTrackPerceivedInBlock.Occupied ? 0 : blockSection.MaxSpeed/3.6;
						}
						else if (CurrentSignalSpeed > (nextTrackPerceivedInBlock.Occupied ? 0 : blockSection.MaxSpeed/3.6))
						{
							CurrentSectionPerceived = nextSectPerceived;
							ObservedBlockSectionIncVisibility = nextSectPerceived.Description + " block signal showing " +
							                                    (nextTrackPerceivedInBlock.Occupied
							                                     	? "0"
							                                     	: blockSection.MaxSpeed.ToString()) + " km/h";
							CurrentTargetSpeedPerceived = nextTrackPerceivedInBlock.Occupied ? 0 : blockSection.MaxSpeed/3.6;
						}
						else if (NextSigDistPerceived <
						         On.Last.VisibilityGroup.Visibility)
						{
							CurrentSectionPerceived = nextSectPerceived;
							ObservedBlockSectionIncVisibility = nextSectPerceived.Description + " block signal showing " +
							                                    (nextTrackPerceivedInBlock.Occupied ? "0" : blockSection.MaxSpeed.ToString()) + " km/h";
							CurrentTargetSpeedPerceived = nextTrackPerceivedInBlock.Occupied ? 0 : blockSection.MaxSpeed/3.6;
						}
					}
					else
					{
						ObservedBlockSectionIncVisibility = "-- none -- ";
					}
				}
				#endregion

				#region Do rest of movement stuff
				//Don't move stuff if there aren't any vehicles on!
				if (on.Count > 0)
				{
					// BaseInterval is in milliseconds, so Interval is in seconds and Speed *
					// Interval is in metres.
					Interval = (simulation.timer.BaseInterval/1000.0);
					ComputeSpeed();

					#region Train movement handling for signal wrong direction call

					if (!DriverCommunication && Speed == 0 && !TrainContinuesInWrongDirection 
						&& NextSignalLeadsToWrongExit() && !CallingAboutSignalWrongExit &&
						TimeToCallAboutBeingStoppedforWrongSignalDirection == DateTime.MaxValue)
					{
						// The first wait arms a call time 30 to 59 seconds ahead, because Next
						// excludes its upper bound. The second check makes the call once that time
						// has passed. MaxValue means unarmed.
						TimeToCallAboutBeingStoppedforWrongSignalDirection = 
							simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(30, 60));
					}

					if (!DriverCommunication && Speed == 0 && !TrainContinuesInWrongDirection
						&& NextSignalLeadsToWrongExit() && !CallingAboutSignalWrongExit && 
						TimeToCallAboutBeingStoppedforWrongSignalDirection < simulation.timer.Now)
					{
						CallingAboutSignalWrongExit = true;
						CallInForWrongDirectionAtSignal();

					}
					if (Speed > 0)
					{
						CommCycle = false;
					}

					#endregion

					#region ...and Distance is reduced by the distance traveled.

					// Distance is how far the tail has advanced into the first occupied track.
					// Tracks are added at the front while Distance + Length reaches past the
					// occupied tracks, and removed at the tail once Distance passes the first
					// track.
					Distance += Speed*Interval;

					Track headOfTrain = on.Peek();

					//Distance is cumulative over every move. Track ahead is added to the front of
					//the train while it reaches past the track it is on, and track the train has
					//passed is removed from the tail end.

					if (headOfTrain.Length < Distance + length)
					{
						while (Distance - on.Length + Length > 0 && ahead.Count > 0)
						{
							//Put it ahead of us.
							Track nextTrack = ahead.Peek();
							if (nextTrack != null)
							{
								if (on.Last.Signal(CurrentDirection) != null)
								{
									if (on.Last.Signal(CurrentDirection).IsProceed)
									{
										if (on.Last.Signal(CurrentDirection).SignalAspect ==
										    Signal.VisualAspect.TurnedDownProceed)
										{
											// A turned-down proceed caps speed at PROPELLIMIT and
											// puts the train into running on sight.
											CurrentSignalSpeed = Consist.PROPELLIMIT;
											//A turned down proceed means running on sight.
											RunningOnSight = true;
										}
											//Otherwise driving speed restrictions change.
										else
										{
											CurrentSignalSpeed = on.Last.Signal(CurrentDirection).TargetSpeed/3.6;
											if (IsEngineeringTrain && ahead.Peek().Section(CurrentDirection) != null)
											{
												RunningOnSight = true;
											}
											else
											{
												RunningOnSight = false;
											}
										}
									}
									// The link past a signal that has been passed is cut, so the
									// route behind the front is not followed again.
									on.Last.SetNext(null, CurrentDirection);
								}

								if (on.First.Section(CurrentDirection) != null)
								{
									CurrentSignalSpeed = on.First.Section(CurrentDirection).MaxSpeed/3.6;
								}

								// The profile's speed on the next track overrides the signal speed
								// when it is higher than the first profile entry.
								if (profile.Track(ahead.Peek()) > profile[0].Speed)
								{
									CurrentSignalSpeed = profile.Track(ahead.Peek())/3.6;
								}

								SpawnStack aStack = ahead.Peek().Stack(VehDirectionToSigDirection(CurrentDirection));
								if (aStack != null)
								{
									Track AllocatedTrackInForwardEnd = aStack.AllocatedTrack(this);


									if (AllocatedTrackInForwardEnd == null)
									{

										bool wasAllocated = false;
										// A stack track is taken only when none is already
										// allocated to this train. Electric trains need a track
										// with catenary. If none can be reserved, the game ends.
										if (aStack.CanAcceptTrain)
										{
											if (this.Vehicles.IsElectricTrain && aStack.HasCatenaryTrackAvailable)
											{
												int trackIndex = aStack.GetTrack(true);
												aStack[trackIndex].GetReservation(this);
												wasAllocated = true;
											}

											if (!this.Vehicles.IsElectricTrain && aStack.HasTrackAvailable)
											{
												int trackIndex = aStack.GetTrack(false);
												aStack[trackIndex].GetReservation(this);
												wasAllocated = true;
											}
										}

										if (!wasAllocated)
										{
											string message = Loc.Get(83,
											                         "You have sent train TRAIN to STACK but have not obtained the proper authorization.  You are FIRED!");
											message = StringHelper.MacroReplace(message,
											                                    StringHelper.Macro("STACK",
											                                                       aStack.Spawn.FriendlyName,
											                                                       "TRAIN", ID));
											simulation.EndSevere(Loc.Get(19, "Oh No!"),
											                     Loc.Get(14, "Grrr!"),
											                     message);
										}
										else
										{
											if (aStack.Spawn.SpawnDirection == SimpleSignals.Direction.Left)
											{
												// The access track is linked to the allocated track,
												// and the allocated track's far end is cut, so the
												// train runs into that track and stops there.
												aStack.Access.Right = aStack.AllocatedTrack(this);
												aStack.AllocatedTrack(this).Right = null;
											}
											else
											{
												aStack.Access.Left = aStack.AllocatedTrack(this);
												aStack.AllocatedTrack(this).Left = null;
											}

											aStack.ExpectingTrain = true;
										}
									}
								}

								if (ahead.Peek().IsStack && ahead.Peek().Reserved != this)
								{
									//Not Expecting it
									if (this.Vehicles.IsElectricTrain && !ahead.Peek().HasCatenary)
									{
										string message = Loc.Get(83,
										                         "You have sent an unauthorised train to STACK.  You are FIRED!");
										message = StringHelper.MacroReplace(message,
										                                    StringHelper.Macro(
										                                    	"STACK", ahead.Peek().MemberOfStack.Spawn.FriendlyName,
										                                    	"TRAIN", ID));
										simulation.EndSevere(Loc.Get(19, "Oh No!"), Loc.Get(14, "Grrr!"), message);
									}
								}


								//Add the ahead stuff to the end of the on consistqueue
								ahead.Peek().Occupy();
								// Track is occupied before it joins On, so it is never on the
								// train without being marked occupied.
								on.Enqueue(ahead.Dequeue());
							}
						}

						#endregion

						#region and from the tail end of the train we get rid of track behind us.

						//Dump it behind us if we can.
						while (Distance > on.Peek().Length)
						{
							Track freeTrack = on.Peek();
							freeTrack.Deoccupy();

							if (freeTrack.IsReserved)
							{
								// If the front is already on a track with a different reservation,
								// the freed track keeps its reservation and is relinked to its
								// stack track. Otherwise the reservation is released.
								if (this.On.Last.Reserved != freeTrack.Reserved && this.On.Last.Reserved != null)
								{
									///The train front is on a track with a different reservation;
									///link the freed track to the track allocated to its reservation.
									SpawnStack aStack = freeTrack.Stack(VehDirectionToSigDirection(CurrentDirection));
									if (CurrentDirection == Direction.Right)
									{
										freeTrack.Right
											=
											aStack.AllocatedTrack(freeTrack.Reserved);
									}
									else
									{
										freeTrack.Left
											=
											aStack.AllocatedTrack(freeTrack.Reserved);
									}
								}
								else
								{
									freeTrack.Reserved = null;
								}
							}

							if (freeTrack.RouteCount == 0)
							{
								// Direction is neutral again only when no route still uses the
								// track.
								freeTrack.direction = SimpleSignals.Direction.Neutral;
							}


							if (freeTrack.HasStack)
							{
								if (CurrentDirection == Direction.Left)
								{
									SpawnStack stack = freeTrack.Stack(SimpleSignals.Direction.Right);
									if (stack != null)
									{
										// A stack access track with restricted incoming traffic is
										// left set for outgoing direction once it is freed.
										if (freeTrack == stack.Access && stack.RestrictIncoming)
										{
											freeTrack.direction = SimpleSignals.Direction.Left;
										}
									}
								}
								else
								{
									SpawnStack stack = freeTrack.Stack(SimpleSignals.Direction.Left);
									if (stack != null)
									{
										if (freeTrack == stack.Access && stack.RestrictIncoming)
										{
											freeTrack.direction = SimpleSignals.Direction.Right;
										}
									}
								}
							}

							//Remove the track piece from the back of the train.
							if (speed > 0)
							{
								// Distance is reduced only while moving. The last track is never
								// dequeued, so On always keeps at least one track.
								Distance -= on.Peek().Length;
							}
							if (on.Count > 1) behind.Enqueue(on.Dequeue());
						}
					}
					#endregion

					#region This stuff doesn't depend on movement but needs to be done anyway.

					#region Remember if a train with remaining work to do has left the stack
					//Once a stopped train on a stack is close enough to the offer point,
					//it offers itself to the stack.

					if (Speed == 0 && On.Last.IsStack && !StackTrainHasReachedOfferPoint)
					{
						// distToGo is the track left ahead of the train front on its occupied
						// tracks.
						double distToGo = On.Length - (Distance + Length);

						if (distToGo < DEPARTUREDELAY_NON_PASSENGERS)
						{
							StackTrainHasReachedOfferPoint = true;
							// The offer is made once per train, guarded by
							// StackTrainHasReachedOfferPoint.
							On.Last.MemberOfStack.OfferTrain(this);
						}
					}

					#endregion

					#region Do the movement orders

					////A stopped train checks its movement orders.
					if (Speed == 0)
					{
						DoMovementOrders();
					}

					#endregion

					IsAtPlatformStop = false;

					ComputeTimeToCallAboutBeingStopped();
					#endregion

					#region If we are back to where we started, we have exited the network. Done, baby,done!
					// Leaving means standing on a single spawn point track while facing away from
					// that spawn's direction. ReadyToDie is returned so the caller can remove the
					// train.
					if (on.Count == 1 && on.First.TrackType == Track.Type.SpawnPoint
					    && ((!DirectionEquals(On.First.SpawnDirection, CurrentDirection))))
					{
						ReadyToDie = true;

						// A bonus is paid only for exiting toward the place the train is headed.
						if (On.Last.IsHeadedCorrectDirection(CurrentDirection, HeadedTowards))
						{
							simulation.salary.Update(SalaryValues.TrainExitingRightTrack);

						}


						if (on.First.IsWrongLine && !on.First.WrongLineWorkingIsActive)
						{
							NeighbourCallsAboutUnexpectedWronglineTrain();
						}
					}
				}
				#endregion
				#endregion
			}


			// LastUpdate advances on every tick, even when the train did not move.
			LastUpdate = currentSimTime;

			return ReadyToDie;
		}
		private bool IsValidStop(Track currentPlatformTrack)
		{
			// Passenger trains do not stop on tracks marked as timetable stops only.
			bool result = true;

			if (!currentPlatformTrack.HasPlatform)
			{
				result = false;
			}
			else if (vehicles.IsPassengerTrain() && currentPlatformTrack.IsTimeTableStopOnly)
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Make sure the track available up to the indicated signal isn't occupied up until the signal.
		/// </summary>
		/// <param name="signal"></param>
		/// <returns></returns>
		private bool TrackClearUntil(Signal signal)
		{
			// True when the signal is reached in the profile before any consist. Also true when
			// neither appears in the profile.
			DriverSees nextObserved = DriverDistance;
			bool result = true;

			//First check the profile directly.
			for (int p = 0; p < profile.Count; p++)
			{
				if (profile[p].Observed != null && profile[p].Observed is Signal
					&& ((profile[p].Observed as Signal) == signal))
				{
					//The signal is reachable with no track occupied and is the one being observed.
					break;
				}

				if (profile[p].Observed != null && profile[p].Observed is Consist)
				{
					result = false;
					break;
				}
			}

			return result;
		}

		private DateTime RandomFutureMinutes(int min, int max)
		{
			// min and max are in minutes. The random value is drawn in seconds, and max * 60 is
			// excluded.
			return simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(min*60, max*60));
		}

		private DateTime RandomFutureSeconds(int min, int max)
		{
			return simulation.timer.Now.AddSeconds(simulation.RandomProvider.Next(min, max));
		}

		private void StopIfGoingWrongWay(ref double targetSpeed)
		{
			// The target becomes 0 only when both ends name a destination, the train's is not
			// "***", the signal does not lead there, and no turnaround is expected ahead.
			if (!TrainContinuesInWrongDirection &&
			    !string.IsNullOrEmpty(HeadedTowards) &&
			    !string.IsNullOrEmpty(CurrentSignalPerceived.HeadedTowards)
			    && HeadedTowards != "***" &&
			    !CurrentSignalPerceived.IsHeadedCorrectDirection(HeadedTowards) && !TrainLikelyDoesTurnaroundAhead())
			{
				targetSpeed = 0;
			}
		}

		/// <summary>
		/// For a platform location on the track, add the indicated distance as a movement marker.
		/// </summary>
		/// <param name="distance"></param>
		private void AddPlatformMarker(Track markerTrack, int distance, Platform platform)
		{
			//Don't add a marker while a call order is pending.
			
			MovementMarker marker = new MovementMarker();
			marker.track = markerTrack;
			marker.distance = distance;
			marker.platform = platform;
			marker.reason = MovementMarkerReason.Platform;

			// While a Call order exists, no platform marker is added or replaced, and turnaround
			// markers are kept.
			bool CallFound = CurrentOrders.Has(MovementOrder.Kind.Call);

			if (!CallFound)
			{
				////If no marker exists in the list for the same stop (avoid doubles), add it.
				if (!MarkerExists(marker.platform))
				{
					markers.Add(marker);
				}
				else
				{
					//The platform track has changed... remove it and add the new.
					int removeIndex = -1;
					for (int i = 0; i < markers.Count; i++)
					{
						MovementMarker tempMarker = markers[i];

						if (tempMarker.reason == MovementMarkerReason.Platform && tempMarker.platform == platform)
						{
							// A cached stop whose track or distance changed is replaced. An
							// identical stop is left alone.
							if ((int) tempMarker.distance != distance || tempMarker.track != markerTrack)
							{
								removeIndex = i;
							}
						}
					}

					if (removeIndex >= 0 && removeIndex < markers.Count)
					{
						markers.RemoveAt(removeIndex);
						markers.Add(marker);
					}
				}

				// Adding or keeping a platform stop clears the turnaround markers.
				ClearTurnAroundMarkers();
			}
		}

		
		private void AddTurnAroundMarker(Track markerTrack, int distance, TurnaroundOrder order)
		{
			MovementMarker marker = new MovementMarker();
			marker.track = markerTrack;
			marker.distance = distance;
			marker.order = order;
			marker.reason = MovementMarkerReason.Reversal;

			////If no marker exists in the list for the same stop (avoid doubles), add it.
			if (!MarkerExists(marker.order))
			{
				markers.Add(marker);
			}
		}

		private bool MarkerExists(Platform platform)
		{
			bool result = false;
			foreach (MovementMarker mm in markers)
			{
				if ((platform == mm.platform))
				{
					result = true;
					break;
				}
			}

			return result;
		}

		private bool MarkerExists(TurnaroundOrder order)
		{
			bool result = false;
			foreach (MovementMarker mm in markers)
			{
				if ((order == mm.order))
				{
					result = true;
					break;
				}
			}

			return result;
		}

		private bool StopsAtPlatform(Platform platform)
		{
			bool result = false;
			for (int i = 0; i < PlatformStops.Count; i++)
			{
				if (PlatformStops[i].Platform == platform)
				{
					if (!(PlatformStops[i].Visited))
					{
						result = true;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Check the nextsignal from the current front of the train, determine
		/// if it is a stop.
		/// </summary>
		/// <returns></returns>
		private bool NextSignalIsSTOP()
		{
			ConsistQueue All = ConsistQueue.Merge(On, Ahead);
			bool result = false;
			// The search starts at the train front. The first block, perceived block or signal
			// found decides the answer.
			for (int i = On.IndexOf(On.Last); i < All.Count; i++)
			{
				Track testTrack = All[i];
				Signal sig = testTrack.Signal(CurrentDirection);
				Section blockSec = testTrack.Section(CurrentDirection);

				if (blockSec == null && testTrack.IsBlockSection)
				{
					blockSec = testTrack.BlockSection;
				}

				if (blockSec != null)
				{
					result = blockSec.NextTrack(testTrack, CurrentDirection).Occupied;
					break;
				}

				if (CurrentSectionPerceived == testTrack)
				{
					result = (CurrentTargetSpeedPerceived == 0);
					break;
				}

				if (sig != null)
				{
					if (CurrentSignalPerceived == sig)
					{
						result = sig.IsStop;
						break;
					}
					result = sig.IsStop;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Determine whether the proceed signal at the train front leads away from where the train is headed.
		/// </summary>
		private bool NextSignalLeadsToWrongExit()
		{
			bool result = false;
			if (On.Last.Signal(CurrentDirection) != null)
			{
				if (!string.IsNullOrEmpty(On.Last.Signal(CurrentDirection).HeadedTowards) 
					&& HeadedTowards != "***" && On.Last.Signal(CurrentDirection).IsProceed 
					&& !TrainLikelyDoesTurnaroundAhead())
				{
					result = !On.Last.Signal(CurrentDirection).IsHeadedCorrectDirection(HeadedTowards);
				}
			}

			return result;
		}

		/// <summary>
		/// Determine whether the train is expected to turn around ahead.
		/// </summary>
		/// <returns></returns>
		private bool TrainLikelyDoesTurnaroundAhead()
		{
			return PreComputeTurnAround(true);
		}
	}
}
