namespace Engine
{
    // The symbol that this spin's super stacks show.
    public class SuperStackDisplayMechanic : DisplayMechanic
    {
        public Symbol Symbol { get; set; }
    }
}
