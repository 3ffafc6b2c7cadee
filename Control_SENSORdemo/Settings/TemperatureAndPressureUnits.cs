/*
 * Lists the temperature and pressure units offered as settings, a subset of Units.
 */
using Control_SENSORdemo.HelperClasses;

namespace Control_SENSORdemo.Settings
{
    public enum TemperatureUnits
    {
        GradCelsius,
        GradFahrenheit,
        Kelvin,
        GradRankine
    }

    public enum PressureUnits
    {
        /// <summary>
        /// Here mbar is 0 but AP_mbar is 7 in Units, so these numbers don't line up.
        /// </summary>
        mbar,
        psi,
        kPa,
        atm,
        mmHg
    }
}
