/*
 * Declares a parameterless FormClose delegate and callbacks for image-button click and invalidate
 * events.
 */
using LorleTec.Core;
using LorleTec.Core.Math;

namespace BriraRa
{
    public delegate void FormClose();
    public interface IImgButton
    {
        void ImgButton_Click(ImgButton btn);
        void ImgButton_Invalidate(ImgButton btn);
    }
}
