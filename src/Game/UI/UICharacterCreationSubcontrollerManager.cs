using Game.GameData;

namespace Game.UI
{
    /// <summary>
    /// Base class for character creation elements that step through a chain of subcontrollers.
    /// </summary>
    public abstract class UICharacterCreationSubcontrollerManager : UICharacterCreationElement
    {
        // current customization category
        private ISubcontroller m_currentCustomizationCategory;

        /// <summary>
        /// Gets or sets the first <see cref="ISubcontroller"/> in the chain.
        /// </summary>
        public abstract ISubcontroller FirstSubcontroller { get; set; }

        /// <summary>
        /// Handles when the manager should move to the next <see cref="ISubcontroller"/>.
        /// </summary>
        /// <returns>If there is the item to move to next.</returns>
        public bool MoveNext()
        {
            // get the current category, and try to get the next one
            ISubcontroller nextController;
            bool success = GetCurrentSubcontroller().TryGetNext(out nextController);

            if (success)
            {
                MoveTo(nextController);
            }

            return success;
        }

        /// <summary>
        /// Determines if there is another subcontroller next.
        /// </summary>
        /// <returns>True if there is one, false otherwise.</returns>
        public bool HasNext()
        {
            // get the current category, and try to get the next one
            ISubcontroller nextController;
            return GetCurrentSubcontroller().TryGetNext(out nextController);
        }

        /// <summary>
        /// Handles moving to the previous category tab.
        /// </summary>
        /// <returns>A value indicating if there is a previous tab. False if there is not a previous one.</returns>
        public bool MovePrevious()
        {
            bool result = false;

            // if our current controller is not the first on
            if (HasPrevious())
            {
                ISubcontroller currentController = FirstSubcontroller;

                // iterate through our controller list
                while (currentController != null)
                {
                    // try and get the next item
                    ISubcontroller nextController;
                    currentController.TryGetNext(out nextController);

                    // if the next controller is our target
                    if (nextController.Equals(m_currentSubcontroller))
                    {
                        MoveTo(currentController);

                        result = true;

                        break;
                    }

                    currentController = nextController;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines if the current customization subcontroller has a previous loop
        /// </summary>
        /// <returns>True if there is a previous loop, false otherwise</returns>
        public bool HasPrevious()
        {
            return !GetCurrentSubcontroller().Equals(FirstSubcontroller);
        }

        /// <summary>
        /// Gets the <see cref="ISubcontroller"/> that is currently selected.
        /// </summary>
        /// <returns>The current <see cref="ISubcontroller"/>.</returns>
        public ISubcontroller GetCurrentSubcontroller()
        {
            return m_currentSubcontroller;
        }

        /// <summary>
        /// Handles moving to the target controller.
        /// </summary>
        /// <param name="newController">The destination controller.</param>
        /// <returns>A value indicating if the move was completed successfully.</returns>
        public bool MoveTo(ISubcontroller newController)
        {
            bool found = false;

            ISubcontroller customizationController = FirstSubcontroller;
            do
            {
                if (customizationController.Equals(newController))
                {
                    found = true;
                }
            }
            while (!found && customizationController.TryGetNext(out customizationController));

            if (found && !m_currentSubcontroller.Equals(newController))
            {
                m_currentSubcontroller.Hide();
                m_currentSubcontroller = newController;
                m_currentSubcontroller.Show();

                Owner.SignalCustomizationCategoryChanged(UICharacterCreationCustomizationCategory.CustomizationCategory.None);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets or sets the <see cref="ISubcontroller"/> that is currently selected.
        /// </summary>
        protected ISubcontroller m_currentSubcontroller
        {
            get
            {
                if (m_currentCustomizationCategory == null && FirstSubcontroller != null)
                {
                    // setup our current cat
                    m_currentCustomizationCategory = FirstSubcontroller;
                }

                return m_currentCustomizationCategory;
            }
            set
            {
                m_currentCustomizationCategory = value;
            }
        }
    }
}
