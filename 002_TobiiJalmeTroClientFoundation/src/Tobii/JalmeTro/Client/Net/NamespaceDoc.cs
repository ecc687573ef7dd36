namespace Tobii.JalmeTro.Client.Net
{
    /// <summary>
    /// The .NET foundation of the interaction client: agents, interactor locators and repositories,
    /// global interactors, streaming data providers and engine state observers.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}
