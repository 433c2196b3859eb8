using System;

namespace fentera.services
{
    public class EncontroInvitarRespond
    {
    }
}
