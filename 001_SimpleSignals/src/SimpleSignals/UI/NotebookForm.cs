using Common.Properties;
using SimpleSignals.GamePlay;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;
using System;
using System.Windows.Forms;
using Common.Drawing.Pseudo3DEffects;
using Common.IntraSim;

namespace SimpleSignals.UI
{
    /// <summary>
    /// Passes only text, so the notebook gets no link to its source.
    /// </summary>
    public delegate void OnSendItemToNotebook(String text);
}
