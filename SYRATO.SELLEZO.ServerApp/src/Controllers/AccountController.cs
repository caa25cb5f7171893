using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Web.Mvc;
using Common.Logging;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using SYRATO.SELLEZO.ServerApp_.Attributes;
using SYRATO.SELLEZO.ServerApp_.Models;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    public class LoginViewModel
    {
        [Required(ErrorMessage = "Bitte den Benutzernamen angeben.")]
        [Display(Name = "Benutzername")]
        public string UserName { get; set; }

        [Required(ErrorMessage = "Bitte das Kennwort angeben.")]
        [DataType(DataType.Password)]
        [Display(Name = "Kennwort")]
        public string Password { get; set; }

        [Display(Name = "Angemeldet bleiben")]
        public bool RememberMe { get; set; }
    }

    /// <summary>
    /// Login of the SELLEZO administrators (the cookie login path of Startup). The password is
    /// checked by the authentication service (ApplicationUserManager).
    /// </summary>
    [NoCache]
    [Authorize]
    public class AccountController : SyratoBaseController
    {
        private readonly ApplicationSignInManager _signInManager;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly ILog _log = LogManager.GetLogger<AccountController>();

        public AccountController(ApplicationSignInManager signInManager, IAuthenticationManager authenticationManager)
        {
            _signInManager = signInManager;
            _authenticationManager = authenticationManager;
        }

        [AllowAnonymous]
        public ActionResult Login(string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Login(LoginViewModel model, string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            if (!ModelState.IsValid)
            {
                return View(model);
            }

            SignInStatus result;
            try
            {
                result = await _signInManager.PasswordSignInAsync(model.UserName, model.Password, model.RememberMe, shouldLockout: false);
            }
            catch (System.Exception e)
            {
                _log.Error(m => m("Anmeldung von {0} fehlgeschlagen: {1}", model.UserName, e.Message), e);
                ModelState.AddModelError("", "Der SELLEZO Dienst ist nicht erreichbar. Die Anmeldung ist zurzeit nicht möglich.");
                return View(model);
            }

            switch (result)
            {
                case SignInStatus.Success:
                    return Url.IsLocalUrl(returnUrl) ? (ActionResult)Redirect(returnUrl) : RedirectToAction("Index", "Home");
                case SignInStatus.LockedOut:
                    ModelState.AddModelError("", "Das Benutzerkonto ist gesperrt.");
                    return View(model);
                default:
                    ModelState.AddModelError("", "Benutzername oder Kennwort ist falsch.");
                    return View(model);
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult LogOff()
        {
            _authenticationManager.SignOut(DefaultAuthenticationTypes.ApplicationCookie);
            return RedirectToAction("Login", "Account");
        }
    }
}
