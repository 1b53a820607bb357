/*
 * A Prism DelegateCommand subclass that only forwards a parameterless action to the base
 * constructor.
 */
using System;
using Prism.Commands;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Commands
{
    public class CustomCommand : DelegateCommand
    {
        public CustomCommand(Action action) : base(action)
        {

        }
    }
}
