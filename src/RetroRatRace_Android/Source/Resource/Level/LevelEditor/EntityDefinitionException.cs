/*
 * Raised with a message when an entity definition or edit is rejected.
 */
using System;

class EntityDefinitionException : Exception
{
    public EntityDefinitionException(string pMessage) : base(pMessage)
    {

    }
}
