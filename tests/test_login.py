# The captcha, the login, the admin home, the session page and the logout.
import pytest
from conftest import alert, USER, PASSWORD


def test_captcha_draws_png_and_keeps_its_code_on_the_server(site):
    s = site.browser()
    r = site.get(s, "/ValidateCode.ashx")
    assert r.headers["Content-Type"] == "image/png" and r.content[:4] == b"\x89PNG"
    assert "ValidateCode" not in s.cookies
    assert "ValidateCode.ashx" in site.get(s, "/gblog/Glogin.aspx").text


def test_login_opens_admin_home(site):
    s = site.browser()
    r = site.login(s)
    assert r.url.endswith("/gblog/Default.aspx")
    assert "GBlog v2.130426" in r.text
    for page in ["Gmadd.aspx", "Gmlists.aspx", "Gmclass.aspx", "Gmclasslist.aspx", "Gdiyins.aspx", "Gwtags.aspx",
                 "Gtempletedit.aspx", "gbookadmin.aspx", "Gconfig.aspx", "Gupdate.ashx", "Gconfigin.ashx?a=logout"]:
        assert 'href="%s"' % page in r.text
    assert "GBlog v2.130426" in site.get(s, "/gblog/SessionTime.aspx").text


@pytest.mark.parametrize("fields, message", [
    ({"code": "wrong"}, "验证码错误!"),
    ({"user": ""}, "请输入用户名!"),
    ({"password": ""}, "请输入密码!"),
    ({"user": "nobody"}, "该用户不存在!"),
    ({"password": "wrong"}, "密码错误!"),
])
def test_login_refusals(site, fields, message):
    s = site.browser()
    r = site.login(s, **fields)
    assert alert(r.text) == message
    assert site.get(s, "/gblog/SessionTime.aspx").url.endswith("/gblog/Glogin.aspx")


def test_login_code_is_needed_and_used_once(site):
    s = site.browser()
    fields = {"SiteUser": USER, "Password": PASSWORD, "CheckCode": ""}
    assert alert(site.postback(s, "/gblog/Glogin.aspx", fields).text) == "验证码错误!"
    fields.update(Password="wrong", CheckCode=site.captcha(s))
    assert alert(site.postback(s, "/gblog/Glogin.aspx", fields).text) == "密码错误!"
    fields["Password"] = PASSWORD
    assert alert(site.postback(s, "/gblog/Glogin.aspx", fields).text) == "验证码错误!"


def test_logout_ends_session(site):
    s = site.admin()
    assert alert(site.get(s, "/gblog/Gconfigin.ashx?a=logout").text) == "注销成功!"
    for page in ["Default.aspx", "SessionTime.aspx", "Gmclasslist.aspx", "Gconfigin.ashx?a=logout"]:
        assert site.get(s, "/gblog/" + page).url.endswith("/gblog/Glogin.aspx")
