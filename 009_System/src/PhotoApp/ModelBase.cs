/*
 * Base class that raises PropertyChanged for data binding; cc, called without arguments from a
 * setter, reports that setter's property name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PhotoApp
{
    [Serializable]
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void cc([CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(name)
                );
        }
    }

}
