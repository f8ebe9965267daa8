/*
 * Declares the simulation-wide callback types, covering drawing, loading progress, UI locking,
 * design-mode mouse handling, danger label placement, time and visibility changes, and despawning.
 * It also declares the plain structs that hold scenario data: existing and spawning consists,
 * engineering work, occupancy lights, switch OOC entries and danger labels. The structs are value
 * types, so assigning one copies its fields, but any List field is still a single reference shared
 * by the copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Common.Helpers;
using SimpleSignals.GamePlay;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;
using SimpleSignals.TimeTable;
using SimpleSignals.MovementOrders;

namespace SimpleSignals.Simulation
{
    public delegate void ConsistSpeedChange(Consist train);

    public delegate void DrawOccurred(Rectangle rectangle);

    /// <summary>
    /// A default value has Enabled false and null message, button and title strings.
    /// </summary>
    public struct EndSevere
    {
        public bool Enabled;
        public string message;
        public string button;
        public string title;
    }

    public delegate void EndSimulation();

    /// <summary>
    /// Passes the whole dictionary, so a handler that keeps it holds a reference to the caller's
    /// collection.
    /// </summary>
    public delegate void KeysPressedChanged(Dictionary<int, string> keysPressed);

    public delegate void LoadUpdate(double value);

    public delegate void LockAuxiliaryUI();

    public delegate void EngineeringWorkAdded(EngineeringWorkItem sender);

    public delegate void GreasingAdded(Greasing sender);

    public delegate void MagnifyCenterChanged(Point location);

    public delegate void OnBriefingRequired();

    public delegate void OnDesignClick(object sender, SimObjectDesignClickArgs e);

    public delegate void OnDesignHover(object sender, SimObjectHoverArgs e);

    public delegate void OnDesignMove(object sender, MouseRectArgs e);

    public delegate void OnDespawn(Consist consist);

    public delegate void OnFlankClick(object sender, SimObjectDesignClickArgs e);

    public delegate void OnHoverText(object sender, SimObjectHoverArgs e);

    public delegate void OnSimTimeChange(object sender, TimeChangeEventArgs e);

    /// <summary>
    /// Passes the connector together with a CatenaryConnector.Status value, so handlers get the
    /// status without querying the connector.
    /// </summary>
    public delegate void OnStateChange(CatenaryConnector connector, CatenaryConnector.Status status);

    public delegate void OnViewDebug(object sender, string text);

    public delegate void PlacingDangerLabelActivated();

    public delegate void PlacingDangerLabelDisabled();

    public delegate void RemovingDangerLabelActivated();

    public delegate void RemovingDangerLabelDisabled();

    public delegate void SunTransitionChange();

    public delegate void TrackOccupationChanged(Track track);

    public delegate void UnlockLockAuxiliaryUI();

    public delegate void VisibilityChange();

    public delegate void FailureScheduled(DateTime time);

    /// <summary>
    /// All four lists are null in a default instance and must be created before items are added.
    /// </summary>
    public struct ScenarioDangerLabels
    {
        public List<string> switchKeys;
        public List<string> startbuttons;
        public List<string> endButtonLabels;
        public List<string> endButtonHooks;
    }

    public struct ScenarioEngineeringWork
    {
        public DateTime startTime;
        public DateTime endTime;
        public string track;
    }

    /// <summary>
    /// Holds an existing consist's position (tracks, behindTracks, distance, direction), its
    /// orders, and platform data kept as raw strings. A default instance has null lists and
    /// strings, zero numbers and Direction.Left, because Left is 0.
    /// </summary>
    public struct ScenarioExistingConsist
    {
        public string ID;
        public int physics;
        public int consistTemplate;
        public double distance;
        public Vehicles.Direction direction;
        public string type;
        public string destination;
        public string commDestination;
        public bool isEngineeringTrain;
        public List<string> tracks;
        public List<string> behindTracks;
        public MovementOrderList orders;
        public string rawVisitedPlatformData;
        public string rawUnvisitedPlatformData;
        public bool Unstaffed;
        public bool isFACTrain;
        public string TrainInstructions;
        public int DB_ID;
        public string StartNX;
        public string EndNX;
        public string spawnTrack;
    }

    public struct ScenarioOccupancyLight
    {
        public DateTime startTime;
        public DateTime endTime;
        public string track;
    }

    /// <summary>
    /// Unlike ScenarioExistingConsist, this positions a consist by a single spawnTrack and a
    /// spawnTime, with one rawPlatformData string instead of visited and unvisited parts.
    /// </summary>
    public struct ScenarioSpawnConsist
    {
        public string ID;
        public int physics;
        public string spawnTrack;
        public DateTime spawnTime;
        public int speed;
        public string type;
        public string destination;
        public int template;
        public string commDestination;
        public bool isEngineeringTrain;
        public MovementOrderList orders;
        public string rawPlatformData;
    }

    /// <summary>
    /// Names the switch by a string, whereas SwitchIrregularity holds the Switch object and its
    /// correct position.
    /// </summary>
    public struct ScenarioSwitchOOC
    {
        public DateTime startTime;
        public DateTime endTime;
        public string switchName;
    }
}
