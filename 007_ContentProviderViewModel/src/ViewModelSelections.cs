using System;
using System.Collections.Generic;

namespace ContentProviderViewModel
{
    /// <summary>
    /// What each control has selected, and which control made the latest selection.
    /// </summary>
    public class ViewModelSelections
    {
        /// <summary>
        /// The id under which the admin list's selection is kept.
        /// </summary>
        public const string AdminListControlId = "AdminList";

        private Dictionary<string, object> m_selections = new Dictionary<string, object>();

        /// <summary>
        /// Raised after a control's selection is set.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Null until a control sets a selection.
        /// </summary>
        public string CurrentSelectedControlId { get; private set; }

        /// <summary>
        /// The control's selection, or null when it has none.
        /// </summary>
        public object GetControlSelection(string controlId)
        {
            object selection = null;
            if (controlId != null) { m_selections.TryGetValue(controlId, out selection); }
            return selection;
        }

        public void SetControlSelection(string controlId, object selection)
        {
            m_selections[controlId] = selection;
            CurrentSelectedControlId = controlId;
            if (SelectionChanged != null) { SelectionChanged(this, EventArgs.Empty); }
        }
    }
}
