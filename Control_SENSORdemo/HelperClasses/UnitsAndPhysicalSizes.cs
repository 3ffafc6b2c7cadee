/*
 * Declares the unit list and the list of physical quantities used to label measured values; both
 * are plain enums with no conversion logic, and each ends with UNKNOWN as the catch-all.
 */
using Control_SENSORdemo.Settings;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Control_SENSORdemo.HelperClasses
{
    /// <summary>
    /// No values are given, so members are numbered by position from zero: Temp_GradCelsius is 0,
    /// AP_mbar is 7 and UNKNOWN is 40. Inserting a member shifts every later number.
    /// </summary>
    public enum Units
    {
        // Temperature
        Temp_GradCelsius,
        Temp_GradFahrenheit,
        Temp_Kelvin,
        Temp_GradRankine,
        // humidity
        RH_Percentage,
        WC_VWC,       // [m3/m3] 	Volumetric water content
        // Pressure		
        AP_bar,
        AP_mbar,
        AP_psi,
        AP_MPa,
        AP_kPa,
        AP_hPa,
        AP_Pa,
        AP_atm,
        AP_mmHg,
        // Voltages
        EV_Volts,
        EV_mVolts,
        EV_microVolts,
        EV_nV,
        // Currents
        EC_Amp,
        EC_mA,
        EC_microA,
        // Charges
        ECh_Q,
        // Resistances
        ER_Ohm,
        ER_kOhm,
        ER_MOhm,
        // Accelerations
        Acc_g,
        Acc_mg,
        Acc_microg,
        Inc_Grad,
        Inc_Min,
        Inc_Sec,
        LI_lux,
        LI_klux,
        UV_UVI,
        F_Newton,
        F_kNewton,
        To_Nm,
        To_kNm,
        We_Grams,
        // no specific unit
        UNKNOWN
    }

    /// <summary>
    /// With no access modifier this enum is internal to its assembly; it is again numbered by
    /// position, from IO at 0 to UNKNOWN at 18.
    /// </summary>
    enum PhysicalSizes
    {
        IO,
        Temperature,
        RelativeHumidity,
        WaterContent,
        HumidityIndex,      // humidity index currently unspecific: [°C], http://de.wikipedia.org/wiki/Gef%C3%BChlte_Temperatur#Definition_des_Humidex
        AirPressure,
        ElecVoltage,
        ElecCurrent,
        ElecCharge,
        ElecResistance,
        Acceleration,
        Inclination,
        LightIntensity,
        UVindex,
        Force,
        Torque,
        Weight,
        RMS,
        // no specific phys size
        UNKNOWN
    }
}
