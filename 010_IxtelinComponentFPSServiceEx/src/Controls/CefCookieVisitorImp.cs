/*
 * Marks every visited cookie for deletion and returns true so the visit continues.
 */
namespace Ixtelin.Component.FPSServiceEx.Controls
{
    public class CefCookieVisitorImp : CefSharp.ICookieVisitor
    {
        public bool Visit(CefSharp.Cookie cookie, int count, int total, ref bool delete)
        {
            delete = true;
            return true;
        }
    }
}
