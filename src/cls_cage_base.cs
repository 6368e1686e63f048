using Bralavia.Business.Cage.Adapters.Controllers;
using Bralavia.Business.Cage.Adapters.DataAccess;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries;
using Bralavia.Business.Cage.Adapters.DataAccess.Repositories;
using Bralavia.Business.Cage.Service;
using Bralavia.Business.Cage.UseCases.Interactors;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Business.Cage.UseCases.Mappers;

namespace Bralavia.Business.Cage
{
    /// <summary>
    /// Base for the cage business classes; holds the objects that cage screens and end points
    /// share, and none of them is created here, so each starts as null until assigned.
    /// </summary>
    public class cls_cage_base
    {
        /// <summary>
        /// Instance is used to share information between Cage Forms
        /// </summary>
        public cls_cage_info Info { get; set; }

        /// <summary>
        /// Instance is used to share the grid values of the Cage Concept form between end points
        /// </summary>
        public cls_cage_grid_data GridData { get; set; }

        /// <summary>
        /// Instance is used to access and work with the actions avaliables for the diferent endpoints of Cage
        /// </summary>
        public cls_cage_screen_actions ScreenActions { get; set; }

    }
}
