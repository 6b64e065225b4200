/*
 * A ListBox that nulls the ImgSource of video attachment items when their containers are cleared.
 * It also lets callers add, remove or replace several selected items in one SetSelectedItems call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Photos;
using UltDataLibs.DataAnalysis;
using UltData.Model;
using UltData.Enum;

namespace UltData.Controls
{
    /// <summary>
    /// 扩展ListBox 
    /// </summary>
    public class ExListBox : ListBox
    {
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            // Runs after base cleanup whenever a container is cleared for an item, for example
            // when it is recycled or removed. Only AttachVideoModel items are touched.
            if (item is AttachVideoModel vedio)
            {
                vedio.ImgSource = null;
            }
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {

            base.PrepareContainerForItemOverride(element, item);
        }

       
      
        /// <summary>
        /// 选中多行
        /// </summary>
        /// <param name="objs"></param>
        public void SelectMulti(List<Object> objs)
        {
            if (objs != null && objs.Count > 0)
            {

                // The result lists the new items first, then the current selections not among
                // them. Selected A,B plus objs B,C gives B,C,A. A null or empty list leaves the
                // selection unchanged.
                List<Object> items = new List<object>(objs);
                foreach (var obj in this.SelectedItems)
                {
                    if (objs.Contains(obj))
                        continue;
                    items.Add(obj);
                }
                this.SetSelectedItems(items);
            }
        }
        /// <summary>
        /// 取消选中多行
        /// </summary>
        /// <param name="objs"></param>
        public void UnselectMulti(List<Object> objs)
        {

            if (objs != null && objs.Count > 0)
            {
                // Keeps the current selections that are not in objs, so A,B,C minus B gives A,C.
                // Matching uses the items' Equals through Contains.
                List<Object> items = new List<object>();
                foreach (var obj in this.SelectedItems)
                {
                    if (objs.Contains(obj))
                        continue;
                    items.Add(obj);
                }
                this.SetSelectedItems(items);
            }
        }
        /// <summary>
        /// 更改选择
        /// </summary>
        /// <param name="objs"></param>
        public void SelectChanged(List<Object> objs)
        {
            // The selection is cleared first, so a null or empty list clears everything, unlike
            // the two methods above.
            this.SelectedItems.Clear();
            if (objs != null && objs.Count > 0)
            {
                this.SetSelectedItems(objs);
            }
        }
    }
}
