/*
 * Holds the parameter list shown in the parameters palette. The setter copies incoming items into
 * one list instance that a CollectionViewSource wraps, so the view is built on the first set and
 * then only refreshed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using WelvaTra.Shared.Revit;
using WelvaTra.Revit.FamilyManager.Properties;

namespace WelvaTra.Revit.FamilyManager
{
   public class FamilyManagerParametersViewModel : BindableBase
   {
      private List<Util.RevitOleParam> _parameters;
      private Util.RevitOleParam       _selectedParameter;
      public CollectionViewSource      ParametersSource { get; private set; }

      public List<Util.RevitOleParam> Parameters
      {
         get => _parameters;
         set
         {
            // List equality is by reference, so assigning the list returned by the getter returns
            // early, while any other list has its contents copied in.
            if (Equals( value, _parameters )) return;
            if (_parameters == null)
            {
               _parameters = new List<Util.RevitOleParam>();
            }
            _parameters.Clear();
            if (value != null)
            {
               _parameters.AddRange( value );
            }
            OnPropertyChanged();

            if (ParametersSource == null)
            {
               ParametersSource = new CollectionViewSource {Source = _parameters};

               // Sorted by DisplayName, ascending; the sort is added only once, when the view is
               // created.
               ParametersSource.View.SortDescriptions.Add( new System.ComponentModel.SortDescription( "DisplayName", System.ComponentModel.ListSortDirection.Ascending ) );
            }
            ParametersSource.View.Refresh();

            OnPropertyChanged( "ParametersSource" );
         }
      }


      public Util.RevitOleParam SelectedParameter
      {
         get => _selectedParameter;
         set
         {
            if (Equals( value, _selectedParameter )) return;
            _selectedParameter = value;
            OnPropertyChanged();
         }
      }
      public FamilyManagerParametersViewModel()
      {
      }
   }
}
