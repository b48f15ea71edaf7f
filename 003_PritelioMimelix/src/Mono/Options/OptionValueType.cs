namespace Mono.Options
{
    // Used to describe whether or not an option takes an argument.
    // If no argument is taken then the option is simply a flag; whose presence
    // on the command line is used to activate some facility or trigger a some behaviour.
    
    // If the option takes an argument then there are two kinds of argument.
    // The most common kind is the required argument, for example --delay=5.  In this case the '5' 
    // is the required argument for the delay option; and the option may not be omitted.
    //
    // The other kind of argument is the optional argument, such as in --yyy or --yyy=xxx.
    // In this case the option may appear without the argument, hence optional.
    // The ordering of arguments in the example was also significant as this often causes confusion
    // with command-line option parsers.

    public enum OptionValueType
    {
        None,
        Optional,
        Required,
    }
}
