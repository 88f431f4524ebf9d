// Stand-in for the host shell's dock layout manager: tells the work item which dock parts are open.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI.EventBroker;
using TD.SandDock;

namespace MamClient2.Infrastructure.Interface.PartHost
{
    public class LayoutManager
    {
        private SandDockManager _manager;

        [EventPublication("OpenedDockPartsChanged", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<List<string>>> OpenedDockPartsChanged;

        public SandDockManager Manager
        {
            get { return _manager; }
            set
            {
                if (_manager != null)
                {
                    _manager.DockControlsChanged -= OnDockControlsChanged;
                }
                _manager = value;
                if (_manager != null)
                {
                    _manager.DockControlsChanged += OnDockControlsChanged;
                }
            }
        }

        public void LoadLayout()
        {
            FireOpenedDockPartsChanged();
        }

        private void OnDockControlsChanged(object sender, EventArgs e)
        {
            FireOpenedDockPartsChanged();
        }

        private void FireOpenedDockPartsChanged()
        {
            if (_manager == null)
            {
                return;
            }
            List<string> opened = _manager.GetDockControls().Where(c => c.IsOpen).Select(c => c.Text).ToList();
            OpenedDockPartsChanged?.Invoke(this, new MamEventArgs<List<string>>(opened));
        }
    }
}
