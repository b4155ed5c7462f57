/*
 * Plain data holder describing one grid column's settings: header text, frozen state, visibility,
 * display order, binding path, description item type and a Used flag.
 */
using System.Windows;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
   internal class ColumnSettingInfo
   {
      public string Header { get; set; }
      public bool IsFrozen { get; set; }
      public Visibility Visibility { get; set; }
      public int DisplayIndex { get; set; }
      public string BindingPath { get; set; }
      public ValvariaDescriptionItemType DescriptionItemType { get; set; }
      public bool Used { get; set; }
   }
}
