using System;
using System.Collections.Generic;
using System.Windows;
using AppService.VVM;
using TS.MvvmLight.Command;
using UltData.Manager;
using AppService.Component;
using TS.Common.Helper;
using UltData.ViewModels;

namespace UltData.Dialogs
{
    public partial class PCUpgradeDialog : BaseWindow
    {
        public PCUpgradeDialog()
        {
            InitializeComponent();
        }

    }


    public class PCUpgradeDialogVM : ViewModelBase
    {
        public DelegateCommand ExecuteBuyNow
        {
            get
            {
                // A new command is built on every read.
                return new DelegateCommand(OnBuyNow);
            }
        }

        private int _selectedPCIndex;
        public int SelectedPCIndex
        {
            get { return _selectedPCIndex; }
            set
            {
                if (_selectedPCIndex != value)
                {
                    _selectedPCIndex = value;
                    RaisePropertyChanged("SelectedPCIndex");

                    OnUpdatePrice();
                }
            }
        }

        private string _upgradePrice;
        public string UpgradePrice
        {
            get { return _upgradePrice; }
            set
            {
                if (_upgradePrice != value)
                {
                    _upgradePrice = value;
                    RaisePropertyChanged("UpgradePrice");
                }
            }
        }

        private GoodsAuth _goodsAuth;
        public GoodsAuth GoodsAuth
        {
            get { return _goodsAuth; }
            set
            {
                if (_goodsAuth != value)
                {
                    _goodsAuth = value;
                    RaisePropertyChanged("GoodsAuth");
                }
            }
        }

        private bool _isJa;
        public bool IsJa
        {
            get { return _isJa; }
            set
            {
                if (_isJa != value)
                {
                    _isJa = value;
                    RaisePropertyChanged("IsJa");
                }
            }
        }

        public PCUpgradeDialogVM()
        {
            // The setter only recomputes on change, and index 0 is the starting value, so the
            // first price has to be loaded here.
            OnUpdatePrice();
            IsJa = Components.LanSer.CurrentInfo.Name.StartsWith("ja", StringComparison.OrdinalIgnoreCase);
        }

        void OnUpdatePrice()
        {
            try
            {
                // A missing list or an out-of-range index throws here; the catch leaves the
                // previous price and GoodsAuth in place.
                GoodsInfo goodsinfo = MainViewModel.Instance.PCGoodsInfos[SelectedPCIndex];
                GoodsAuth = goodsinfo.AuthField;
                // EUR and JPY put the symbol after the amount, e.g. "+30€"; all other currencies
                // put it before, e.g. "+$30".
                UpgradePrice = goodsinfo.Currency == "EUR" || goodsinfo.Currency == "JPY" ?
                    "+" + goodsinfo.TotalPrice + goodsinfo.CurrencySymbol :
                    "+" + goodsinfo.CurrencySymbol + goodsinfo.TotalPrice;
            }
            catch{ }
        }

        void OnBuyNow()
        {
            try
            {
                // Both reports are sent only if opening the shop page did not throw.
                WebSiteHelper.OpenWebSite(MainViewModel.Instance.PCGoodsInfos[SelectedPCIndex].BuyLink);

                // Index 0 is reported as "2" and every other index as "3".
                SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.MultiPC, GAction.Click_BuyNow_MultiPC,
                            new Dictionary<string, string>() { { "Label1", SelectedPCIndex == 0 ? "2" : "3" } });
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Others, null, 0, GACategory.AllPurchase, GAction.Click_Buy,
                    new Dictionary<string, string>() { { "Label1", "Coupon" }, { "Label2", "Coupon_MultiPC" } }, null);
            }
            catch { }
        }
    }
}
