/*
 * Applies grouping and sorting to a ListCollectionView from a multi-binding and returns that same
 * view as the binding result. The first value is the view and the second a bool switch. Any
 * further values that are PropertyGroupDescription or SortDescription items are copied onto the
 * view. A true switch adds them only while the view has no group or sort yet, so repeated updates
 * don't stack duplicates. A false switch clears both.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;
namespace UltData.Converters
{
	public class CollectionViewConverter : IMultiValueConverter
	{
		#region Implementation of IMultiValueConverter

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values == null || values.Length < 2)
				return Binding.DoNothing;
			var collectionView = values[0] as ListCollectionView;
			if (collectionView == null || collectionView.SourceCollection == null)
				return Binding.DoNothing;
			if (collectionView != null)
			{
				if (values[1] is bool)
				{
					var refresh = (bool)values[1];
					if (refresh)
					{
						if (collectionView.GroupDescriptions.Count == 0 && collectionView.SortDescriptions.Count == 0)
						{
							for (int i = 2; i < values.Length; i++)
							{
								var groupDescript = values[i] as PropertyGroupDescription;
								if (groupDescript != null)
								{
									if (collectionView.CanGroup)
										collectionView.GroupDescriptions.Add(new PropertyGroupDescription(groupDescript.PropertyName));
								}
								else if (values[i] is SortDescription)
								{
									var sortDescript = (SortDescription)values[i];
									if (collectionView.CanSort)
										collectionView.SortDescriptions.Add(new SortDescription(sortDescript.PropertyName, sortDescript.Direction));
								}
							}
							// Refresh runs whenever extra values were passed, even if none of them
							// was a description or the view could not group or sort.
							if (values.Length > 2)
								collectionView.Refresh();
						}
					}
					else
					{
						collectionView.GroupDescriptions.Clear();
						collectionView.SortDescriptions.Clear();
					}
				}
			}
			return values[0];
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}
}
