/*
 * Picture pair attached to a declaration; LocalDb.GetDeclarationPictures returns only rows whose
 * HasBeenSynchronized is false.
 */
using System;
using SQLite;

namespace Velveno.Hunter.Api.Client
{
    public class DeclarationPicture : SynchroEntity
    {
        public string FirstFileName { get; set; }

        public string SecondFileName { get; set; }

        public bool HasBeenSynchronized { get; set; }

        public Guid DeclarationId { get; set; }
    }
}
