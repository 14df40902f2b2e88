/*
 * Declares two public interfaces: a boolean input check and a pen contract.
 */
namespace Lib.MultiInput.ClothChoose
{
    public interface IInputCheck
    {
        bool CheckOK();
    }

    public interface IPenBase
    {
        void ChangeColor(System.Drawing.Color cr);
        void Slt();
        void SltNot();
    }
}
