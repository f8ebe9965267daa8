/*
 * Declares the callback type that passes a text item to the notebook.
 */
using SimpleSignals.GamePlay;
using SimpleSignals.Simulation;
using SimpleSignals.Vehicles;
using System;
using System.Windows.Forms;

namespace SimpleSignals.UI
{
    public delegate void OnSendItemToNotebook(String text);
}
