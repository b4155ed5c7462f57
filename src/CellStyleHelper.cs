/*
 * Applies display styling to grid cells from a numeric status code, and builds an input mask
 * string for a named property. SetCellStyle is a stateless switch over the status.
 * SetCellMaskByProperty resolves IValvariaPropertyList from the Unity container on every call, so
 * the container must have it registered.
 */
using System;

using System.Windows;
using System.Windows.Media;

using BelneLia.TorroRex.GridControls;

using Microsoft.Practices.Unity;

using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens {
    public class CellStyleHelper {
        public static void SetCellStyle(Nullable<int> Status, IDataCell cell) {
            // A null status, or any value other than 0, 1 or 2, leaves the cell's current font
            // style, weight and colour as they were.
            if (Status == null) return;
            switch (Status.Value) {
                case 0://clc value
                    cell.FontStyle = FontStyles.Italic;
                    cell.Foreground = Brushes.Blue;
                    cell.FontWeight = FontWeights.Normal;
                    break;
                case 1: //Modified
                    cell.FontStyle = FontStyles.Normal;
                    cell.Foreground = Brushes.Blue;
                    cell.FontWeight = FontWeights.Bold;
                    break;
                case 2: //Input
                    cell.FontStyle = FontStyles.Normal;
                    cell.Foreground = Brushes.Black;
                    cell.FontWeight = FontWeights.Normal;
                    break;
            }
        }

        public static string SetCellMaskByProperty(string propname, IUnityContainer container) {
            // Without a container no property lookup is possible, so the caller gets null instead
            // of a mask.
            if (container != null) {
                IValvariaPropertyList listProp = container.Resolve<IValvariaPropertyList>();
                IValvariaProperty prop = listProp.Find(propname);
                return VALVARIAUtility.ConvertFormat(prop.OutputFormat);
            }
            else return null;
        }
    }
}
