/*
 * Contract for the on-screen data fields: their bytes, text, title and length, plus the idle and
 * running states that the operation loop switches between as it moves from field to field.
 */
using System.Windows;

namespace Control_RWdemo.SecondaryControls
{
    public interface IDataControl
    {

        #region ### P R O P E R T I E S ###

        byte[] ContentBytes { get; set; }

        string ContentString { get; set; }

        bool IsFixedField { get; set; }

        bool IsRunning { get; set; }

        string Title { get; set; }

        int RWLength { get; set; }

        #endregion ### E N D - P R O P E R T I E S ###


        void ExecuteButton_AddClickHandler(RoutedEventHandler _handlerRead, RoutedEventHandler _handlerWrite);
        

        void RemoveButton_AddClickHandler(RoutedEventHandler _handler);


        void SetIdle();


        void SetRunning(bool _clearDataTextBox);
    }
}
