/*
 * Declares three small service contracts: branded image, icon and icon-text lookup by string key,
 * a debug flag, and a wait time used when launching the application.
 */
using Act.Outlook.Service;
using Act.Outlook.Service.Interfaces;
using System.Windows.Forms;

namespace Act.Outlook.Service.Interfaces
{
    public interface IBrandedImagesService
    {
        System.Drawing.Image GetBrandedImage(string image);
        System.Drawing.Icon GetBrandedIcon(string icon);
        string GetBrandedIconText();
    }

    public interface IConfigDebug
    {
        bool IsDebug { get; }
    }

    public interface IConfigLaunchAct
    {
        int WaitForACTToStartTime { get; }
    }
}
