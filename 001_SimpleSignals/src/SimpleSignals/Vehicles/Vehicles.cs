/*
 * Declares the consist callback types and the vehicle enums and structs used for movement.
 */
using System;
using System.Collections.Generic;

using SimpleSignals.Simulation;
using SimpleSignals.TimeTable;
using SimpleSignals.GamePlay;
using SimpleSignals.MovementOrders;


namespace SimpleSignals.Vehicles
{
    /// <summary>
    /// These are internal coupling callbacks: DoCouple passes both consists and the CoupleOrder,
    /// while DoUnCouple passes only the consist and the UncoupleOrder.
    /// </summary>
    internal delegate void DoCouple(Consist consist, Consist CoupleTarget, CoupleOrder order);

    internal delegate void DoUnCouple(Consist consist, UncoupleOrder order);
    

    public delegate void OnConsistDepartStarted(string trainID);
    public delegate void OnConsistModeChange(string trainID, Mode consistMode);
    public delegate void OnConsistSetStationDepart(string trainID, DateTime stationDepartTime);
    public delegate void ConsistStopStartChange(Consist train);

    public delegate void OnOrdersChange(Consist train);
    public delegate void OnMovementOrdersChange(Consist train);

    /// <summary>
    /// Shares its name with SimpleSignals.TimeTable.OnPushToNoteForm but takes a Track and a list
    /// of stabled info, so code that imports both namespaces must qualify the name.
    /// </summary>
    public delegate void OnPushToNoteForm(Track track, List<ConsistList.StabledInfo> info);

    public delegate void UICoupleUncouple();

    /// <summary>
    /// The values are explicit, so Left casts to 0 and Right to 1, and a default Direction is Left.
    /// </summary>
    public enum Direction
    {
        Left = 0,
        Right = 1
    }

    /// <summary>
    /// obj is typed as object, so users must test its runtime type before using it.
    /// </summary>
    public struct DriverSees
    {
        public double distance;
        public object obj;
    }

    public enum Mode
    {
        Motoring,
        Coasting,
        PowerlessCoasting,
        NoPower,
        Defect,
        BrokenPower,
        ReleasingBrakes,
        WaitingAtPlatform,
        Braking,
        EmergencyBraking,
        StoppedAfterEmergency,
        AtTelephone,
        SwitchingCab,
        BrakeTesting,
        ChangingDirection,
        Uncoupling,
        Departing,
        Manual
    }

    /// <summary>
    /// A default instance has null track, platform and order, and reason Reversal, which is the
    /// zero member.
    /// </summary>
    public struct MovementMarker
    {
        public Track track;
        public double distance;
        public MovementMarkerReason reason;
        public Platform platform;
        public TurnaroundOrder order;
    }

    public enum MovementMarkerReason
    {
        Reversal,
        Platform
    }
}
