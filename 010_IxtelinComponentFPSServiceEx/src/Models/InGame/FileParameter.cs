/*
 * Requests one page of media files of a given type by page index and page size.
 */
using System;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class FileParameter
    {
        public Evnelia.Model.MediaTypes Type { get; set; }



        public int PageIndex { get; set; }

        public int PageSize { get; set; }

    }
}
