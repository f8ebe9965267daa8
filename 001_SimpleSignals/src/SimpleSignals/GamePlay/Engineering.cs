/*
 * Declares the callback types for engineering work items, greasing and salary changes, and the
 * EngineeringWorkType enum.
 */
using Common.Helpers;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;
using System;

namespace SimpleSignals.GamePlay
{
    public delegate void EngineeringCompleted(EngineeringWorkItem item);

    public delegate void EngineeringStarted(EngineeringWorkItem item);

    public enum EngineeringWorkType
    {
        CatenaryEarthing,
        Unspecified
    }

    public delegate void EngineeringWorksCompleted(EngineeringWorkItem item);

    public delegate void EngineeringWorksStarted(EngineeringWorkItem item);

    public delegate void EngineeringWorksUpdated(EngineeringWorkItem item);

    public delegate void GreasingUpdated(Greasing sender);

    public delegate void SalaryChange(int newValue);

    /// <summary>
    /// Carries a reason text and the int delta, whereas SalaryChange carries the new value instead.
    /// </summary>
    public delegate void SalaryLog(String reason, int delta);
}
