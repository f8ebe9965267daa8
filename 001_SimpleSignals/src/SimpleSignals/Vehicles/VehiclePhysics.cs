/*
 * Holds a vehicle's acceleration and braking parameters and brake release times. There are three
 * ways to build one: explicit values, a merge of two parameter sets, or a copy. Both derived forms
 * set ID to -1. The merge takes the lower acceleration and normal deceleration of its two inputs
 * and takes everything else from the first. Constructors write the acceleration corner straight to
 * the field, so only the property setter applies its range check.
 */
using System;
using System.Linq;
using SimpleSignals.GamePlay;

namespace SimpleSignals.Vehicles
{
    [Serializable]
    public class VehiclePhysics
    {
        private double maxAcceleration;
        private double normalDeceleration;
        private double maxDeceleration;
        private double accelerationCorner;
        private int id;
        private int timeReleaseBrakes;
        private int timeReleaseEmergencyBrake;
        private string name;
        public double MaxAcceleration { get { return this.maxAcceleration; } set { this.maxAcceleration = value; } }
        public double NormalDeceleration { get { return this.normalDeceleration; } set { this.normalDeceleration = value; } }
        public double MaxDeceleration { get { return this.maxDeceleration; } set { this.maxDeceleration = value; } }
        public double AccelerationCorner
        {
            get { return this.accelerationCorner; }
            set
            {
                // Values outside (0, 1] fall back to 0.5. For example, 0 or 1.2 stores 0.5, while
                // 1 is kept.
                if (value > 1 || value <= 0)
                    this.accelerationCorner = 0.5;
                else
                    this.accelerationCorner = value;
            }
        }
        public int ID { get { return this.id; } set { this.id = value; } }

        public int TimeReleaseBrakes { get { return timeReleaseBrakes; } set { this.timeReleaseBrakes = value; } }

        public int TimeReleaseEmergencyBrake { get { return this.timeReleaseEmergencyBrake; } set { this.timeReleaseEmergencyBrake = value; } }

        public string Name { get { return name; } set { this.name = value; } }

        public VehiclePhysics(string name, int ID, double MaxAcceleration, double NormalDeceleration, double MaxDeceleration, double AccelerationCorner, int TimeReleasesBrakes, int TimeReleasesEmergencyBrakes)
        {
            this.Name = name;
            this.ID = ID;
            this.MaxAcceleration = MaxAcceleration;
            this.NormalDeceleration = NormalDeceleration;
            this.MaxDeceleration = MaxDeceleration;
            this.accelerationCorner = AccelerationCorner;
            this.TimeReleaseBrakes = TimeReleasesBrakes;
            this.TimeReleaseEmergencyBrake = TimeReleasesEmergencyBrakes;
        }

        /// <summary>
        /// Example: max accelerations of 0.8 and 0.6 give 0.6. MaxDeceleration, AccelerationCorner
        /// and both release times come from a alone.
        /// </summary>
        public VehiclePhysics(VehiclePhysics a, VehiclePhysics b)
        {
            // A fresh GUID string gives each merged set a distinct name.
            this.Name = Guid.NewGuid().ToString();
            this.ID = -1;
            this.MaxAcceleration = Math.Min(a.MaxAcceleration, b.MaxAcceleration);
            this.NormalDeceleration = Math.Min(a.NormalDeceleration, b.NormalDeceleration);
            this.MaxDeceleration = a.MaxDeceleration;
            this.accelerationCorner = a.AccelerationCorner;
            this.TimeReleaseBrakes = a.TimeReleaseBrakes;
            this.TimeReleaseEmergencyBrake = a.TimeReleaseEmergencyBrake;
        }

        /// <summary>
        /// Keeps the template's name but not its ID.
        /// </summary>
        public VehiclePhysics(VehiclePhysics template)
        {
            this.Name = template.Name;
            this.ID = -1;
            this.MaxAcceleration = template.MaxAcceleration;
            this.NormalDeceleration = template.NormalDeceleration;
            this.MaxDeceleration = template.MaxDeceleration;
            this.accelerationCorner = template.AccelerationCorner;
            this.TimeReleaseBrakes = template.TimeReleaseBrakes;
            this.TimeReleaseEmergencyBrake = template.TimeReleaseEmergencyBrake;
        }


        public override string ToString()
        {
            return this.name;
        }

    }
}
