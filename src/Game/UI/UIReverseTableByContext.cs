/*
 * Makes the sibling UITable list its rows in reverse while the linked context is flipped. Enabling
 * registers this component as a position dependent of the context, and the table as a dependent of
 * this component, so a context change reaches Reposition before the table lays out. Disabling
 * removes both links.
 */
using Onyx;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.UI
{
    [RequireComponent(typeof(UITable))]
    public class UIReverseTableByContext : UILayoutComponent
    {
        [SerializeField]
        [FormerlySerializedAs("Context")]
        private UILikeContext m_context;

        private UITable m_table;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_table = GetComponent<UITable>();
        }

        protected override void OnyxEnable()
        {
            if (m_context)
            {
                IUILayoutExtender.RegisterDependent(m_context, this, DependencyType.Position);
            }

            // Registered even with no context, so the table still follows this component's
            // repositioning.
            IUILayoutExtender.RegisterDependent(this, m_table, DependencyType.Position);

            base.OnyxEnable();
        }

        protected override void OnyxDisable()
        {
            if (m_context)
            {
                IUILayoutExtender.UnregisterDependent(m_context, this, DependencyType.Position);
            }

            IUILayoutExtender.UnregisterDependent(this, m_table, DependencyType.Position);

            base.OnyxDisable();
        }

        public override void Reposition()
        {
            // Reads m_context without a null check, so a context must be assigned.
            m_table.reverseSort = m_context.IsFlipped;
        }
    }
}
