/*
 * Shows the wait cursor for a using block and restores the previously overriding cursor on
 * Dispose, so nested uses unwind in reverse order.
 */
using System;
using System.Windows.Input;

namespace CertifGalvono.ViewModel
{
    
    public class WpfWaitCursor : IDisposable
{
    private Cursor m_oldCursor;

    public WpfWaitCursor()
    {
        m_oldCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
    }

    #region IDisposable Members

    public void Dispose()
    {
        Mouse.OverrideCursor = m_oldCursor;
    }

    #endregion
}
}
