using System.Linq;
using UltData.Enum;
using UltData.ViewModels.RecoverFromiCloud;
using Xunit;

namespace UltData.Tests.iCloud
{
    /// <summary>Choosing the kinds of iCloud data to download, after the sign-in has selected them all.</summary>
    public class iCloudDataSelectionTests
    {
        [Fact]
        public void TogglingKindsMovesTheSelectAllStateBetweenAllPartAndNone()
        {
            // Instance is shared between tests, so it is first reset to everything selected.
            var select = iCloudDataSelectVM.Instance;
            select.InitAllTypeSelected();
            Assert.All(select.DataTypes, x => Assert.True(x.IsSelected));
            // CanExecute with a null kind is false.
            Assert.False(select.SelectTypeCommand.CanExecute(null));

            var first = select.DataTypes.First();
            select.SelectTypeCommand.Execute(first);
            Assert.False(first.IsSelected);
            Assert.Equal(DataSelectedType.PartSelect, select.AllSelectedType);

            foreach (var kind in select.DataTypes.Skip(1).ToList())
            {
                select.SelectTypeCommand.Execute(kind);
            }
            Assert.Equal(DataSelectedType.UnSelect, select.AllSelectedType);

            select.SelectTypeCommand.Execute(first);
            Assert.Equal(DataSelectedType.PartSelect, select.AllSelectedType);
            // From a partial selection, SelectAll selects every kind; run again from all selected,
            // it clears every kind.
            select.SelectAllCommand.Execute(null);
            Assert.Equal(DataSelectedType.AllSelect, select.AllSelectedType);
            Assert.All(select.DataTypes, x => Assert.True(x.IsSelected));

            select.SelectAllCommand.Execute(null);
            Assert.Equal(DataSelectedType.UnSelect, select.AllSelectedType);
            Assert.All(select.DataTypes, x => Assert.False(x.IsSelected));
        }
    }
}
