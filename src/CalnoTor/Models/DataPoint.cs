/*
 * Holds one recorded sample: a timestamp, a compression marker, flags, an event container and raw
 * stroke, voltage, temperature and battery values. Setters store values as given, and most getters
 * convert them on every read through the private Translate helpers. A value read from a getter and
 * written back is therefore converted again on the next read.
 */
using NorleNor.CalnoTor.Helpers;
using System;
using System.Collections.Generic;

namespace NorleNor.CalnoTor.Models
{
    public class DataPoint
    {
        /// <summary>
        /// An empty string means no compression; CompressionIdentifier tests exactly this.
        /// </summary>
        public String compressionType = "";
        public DateTime timestamp
        {
            get;
            set;
        }
        /// <summary>
        /// Each DataPoint creates its own DataEvent at construction.
        /// </summary>
        public DataEvent dataPointEvents = new DataEvent();
        public DataPoint()
        {
            // Without a time, the sample carries DateTime.MinValue.
            this.timestamp = DateTime.MinValue;
        }

        public DataPoint(DateTime _timestamp)
        {
            this.timestamp = _timestamp;
        }

        private bool numerical = false;
        public bool ContainsNumericalData
        {
            get { return this.numerical; }
            set { this.numerical = value; }
        }
        private bool numericalCompression = false;
        /// <summary>
        /// Set independently of compressionType; neither this flag nor CompressionIdentifier
        /// updates the other.
        /// </summary>
        public bool ContainsCompressionData
        {
            get { return this.numericalCompression; }
            set { this.numericalCompression = value; }
        }

        public bool CompressionIdentifier
        {
            get
            {
                if(compressionType != "")
                {
                    return true;
                }
                return false;
            }
        }

        private double stroke_start;

        public double Stroke_start
        {
            // Stored in raw units and scaled by Translate_PistonDistance on read, as are the other
            // position, depth, acceleration and deceleration stroke values.
            get { return Translate_PistonDistance(this.stroke_start); }
            set { this.stroke_start = value; }
        }
        private double stroke_depth;

        public double Stroke_depth
        {
            get { return Translate_PistonDistance(this.stroke_depth); }
            set { this.stroke_depth = value; }
        }
        private double stroke_initial_pos;

        public double Stroke_initial_pos
        {
            get { return Translate_PistonDistance(this.stroke_initial_pos); }
            set { this.stroke_initial_pos = value; }
        }
        private double stroke_down_pwm;

        public double Stroke_down_pwm
        {
            // PWM values, like the Stroke_data fields, Battid and Battery_charge, are returned
            // unchanged.
            get { return this.stroke_down_pwm; }
            set { this.stroke_down_pwm = value; }
        }
        private double stroke_dec_down;

        public double Stroke_dec_down
        {
            get { return Translate_PistonDistance(this.stroke_dec_down); }
            set { this.stroke_dec_down = value; }
        }
        private double stroke_down_duration;

        public double Stroke_down_duration
        {
            // Translate_MotorDuration is called with its default second argument, so durations
            // come back unchanged.
            get { return Translate_MotorDuration(this.stroke_down_duration); }
            set { this.stroke_down_duration = value; }
        }
        private double stroke_hold_pwm;

        public double Stroke_hold_pwm
        {
            get { return this.stroke_hold_pwm; }
            set { this.stroke_hold_pwm = value; }
        }
        private double stroke_hold_duration;

        public double Stroke_hold_duration
        {
            get { return Translate_MotorDuration(this.stroke_hold_duration); }
            set { this.stroke_hold_duration = value; }
        }
        private double stroke_down_position;

        public double Stroke_down_position
        {
            get { return Translate_PistonDistance(this.stroke_down_position); }
            set { this.stroke_down_position = value; }
        }
        private double stroke_hold_pos;

        public double Stroke_hold_pos
        {
            get { return Translate_PistonDistance(this.stroke_hold_pos); }
            set { this.stroke_hold_pos = value; }
        }
        private double stroke_acc_up;

        public double Stroke_acc_up
        {
            get { return Translate_PistonDistance(this.stroke_acc_up); }
            set { this.stroke_acc_up = value; }
        }
        private double stroke_dec_up;

        public double Stroke_dec_up
        {
            get { return Translate_PistonDistance(this.stroke_dec_up); }
            set { this.stroke_dec_up = value; }
        }
        private double stroke_up_pwm;

        public double Stroke_up_pwm
        {
            get { return this.stroke_up_pwm; }
            set { this.stroke_up_pwm = value; }
        }
        private double stroke_up_duration;

        public double Stroke_up_duration
        {
            get { return Translate_MotorDuration(this.stroke_up_duration); }
            set { this.stroke_up_duration = value; }
        }
        private double stroke_end_pos;

        public double Stroke_end_pos
        {
            get { return Translate_PistonDistance(this.stroke_end_pos); }
            set { this.stroke_end_pos = value; }
        }

        private double stroke_data_1;

        public double Stroke_data_1
        {
            get { return this.stroke_data_1; }
            set { this.stroke_data_1 = value; }
        }

        private double stroke_data_2;

        public double Stroke_data_2
        {
            get { return this.stroke_data_2; }
            set { this.stroke_data_2 = value; }
        }

        private double stroke_data_3;

        public double Stroke_data_3
        {
            get { return this.stroke_data_3; }
            set { this.stroke_data_3 = value; }
        }
        private double stroke_data_4;

        public double Stroke_data_4
        {
            get { return this.stroke_data_4; }
            set { this.stroke_data_4 = value; }
        }

        private double pvdd;

        public double Pvdd
        {
            // Divided by 1000 on read, e.g. 3300 gives 3.3.
            get { return Translate_mV(this.pvdd); }
            set { this.pvdd = value; }
        }
        private double temperature_1;

        public double Temperature_1
        {
            // Temperature readings keep only the last three digits before scaling; see
            // Translate_Unit_Temp.
            get { return Translate_Unit_Temp(this.temperature_1); }
            set { this.temperature_1 = value; }
        }
        private double temperature_2;

        public double Temperature_2
        {
            get { return Translate_Unit_Temp(this.temperature_2); }
            set { this.temperature_2 = value; }
        }
        private double temperature_3;

        public double Temperature_3
        {
            get { return Translate_Unit_Temp(this.temperature_3); }
            set { this.temperature_3 = value; }
        }
        private double battid;

        public double Battid
        {
            get { return this.battid; }
            set { this.battid = value; }
        }
        private double battery_charge;

        public double Battery_charge
        {
            get { return this.battery_charge; }
            set { this.battery_charge = value; }
        }
        private double battery_temperature;

        public double Battery_temperature
        {
            // Uses the default b_unit of true, so only the divide-by-10 branch applies here.
            get { return Translate_Battery_Temp(this.battery_temperature); }
            set { this.battery_temperature = value; }
        }

        /// <summary>
        /// Raw values in insertion order; only getBatteryData exposes them.
        /// </summary>
        private List<double> battery_data = new List<double>();
        public void addBatteryData(double _battData)
        {
            battery_data.Add(_battData);
        }

        public List<double> getBatteryData()
        {
            // A new converted list is built on each call, so changes to the returned list do not
            // touch the stored values.
            List<double> battData = new List<double>();
            foreach(double d in battery_data)
            {
                battData.Add(Translate_mV(d));
            }
            return battData;
        }

        private double Translate_PistonDistance(double value)
        {
            // Multiplies by 1000/240, e.g. raw 48 gives 200 and raw 240 gives 1000.
            return (((value) * (1000.0)) / (240.0)); 
        }

        private double Translate_MotorDuration(double value, bool ticks = true)
        {
            // No getter in this class passes a second argument, so the value/60 branch (e.g. 120
            // gives 2) is not reached from them.
            if (ticks)
            {
                return value;
            }
            else
            {
                return value/ 60;
            }
        }

        private double Translate_mV(double value)
        {
            // Because value is a double, the integer literal still gives floating-point division.
            return (value) / (1000);
        }

        private double Translate_Battery_Temp(double value, bool b_unit = true)
        {
            // The default branch divides by 10, e.g. 253 gives 25.3; the other branch subtracts
            // 2731 first, e.g. 2981 gives 25.
            if (b_unit)
            {
                return value / 10;
            }
            else
            {
                return (value-2731) / 10;
            }
        }

        private double Translate_Unit_Temp(double value)
        {
            // The remainder drops the thousands and above before dividing by 10, e.g. 1253 gives
            // 25.3; for negative input the remainder keeps the sign, so -1253 gives -25.3.
            return (value%1000/10);
        }
    }
}
