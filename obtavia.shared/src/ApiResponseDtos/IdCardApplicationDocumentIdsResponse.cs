/*
 * List of document entries, each tying a document-extension id and an application-document id to a
 * file name; the list starts empty.
 */
using System;
using System.Collections.Generic;

namespace obtavia.shared.ApiResponseDtos
{
    public class IdCardApplicationDocumentIdsResponse
    {
        public IdCardApplicationDocumentIdsResponse()
        {
            Dtos = new List<Dto>();
        }

        public List<Dto> Dtos { get; set; }

        public class Dto
        {
            public Guid DocumentExtensionId { get; set; }
            public Guid ApplicationDocumentId { get; set; }
            public string FileName { get; set; }
        }
    }
}
