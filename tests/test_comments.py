# Comments posted from an article page, listed, and moderated from the admin side.
import re
import pytest
from conftest import alert


@pytest.fixture(scope="module")
def reader(site):
    """A visitor on article 1's page, with the captcha loaded."""
    s = site.admin()
    site.category(s, "新闻")
    site.article(s, 1, "有留言的文章", contents="正文")
    b = site.browser()
    b.headers["Referer"] = site.url + "/html/1/view_1.html"
    page = site.get(b, "/html/1/view_1.html").text
    assert 'action="/Gbook.ashx"' in page and 'name="txt_check"' in page and "/ValidateCode.ashx" in page
    return b


def comment(web, b, **fields):
    data = {"action": "addsave", "aid": "1", "buser": "张三", "bemail": "zs@example.com", "site": "http://zs.example",
            "content": "写得好", "txt_check": web.captcha(b)}
    data.update(fields)
    return web.post(b, "/Gbook.ashx", data).text


def test_post_and_list_comments(site, reader):
    assert '<div class="cmtlisttxt">写得好</div>' in comment(site, reader)
    assert "第二条" in comment(site, reader, buser="李四", content="第二条")
    listed = site.post(reader, "/Gbook.ashx", {"action": "list", "aid": "1"}).text
    assert re.findall(r'<a class="name" href="[^"]*">([^<]*)</a>', listed) == ["李四", "张三"]
    assert "网站留言" in listed and "#addbuttonspan" in listed
    assert "李四" in site.post(reader, "/Gbook.ashx", {"action": "list", "aid": "1", "t1": "1"}).text
    assert "李四" not in site.post(reader, "/Gbook.ashx", {"action": "list", "aid": "2"}).text


@pytest.mark.parametrize("fields, answer", [
    ({"txt_check": "wrong"}, "验证码错误!"),
    ({"bemail": "not-a-mail"}, "电子邮箱地址错误!"),
    ({"buser": ""}, "昵称或内容为空!"),
    ({"content": ""}, "昵称或内容为空!"),
    ({"content": "长" * 301}, "您的留言字数太多"),
    ({"site": "http://" + "x" * 80}, "网站地址过长"),
])
def test_comment_refusals(site, reader, fields, answer):
    assert answer in comment(site, reader, **fields)


def test_comment_word_filter_and_referer(site, reader):
    with open(site.root + "/key.html", "w", encoding="utf-8") as f:
        f.write("广告|垃圾")
    assert "违禁字符垃圾" in comment(site, reader, content="一条垃圾留言")
    other = site.browser(referer=False)
    other.headers["Referer"] = "http://elsewhere.example/page"
    assert "无效信息" in comment(site, other)
    listed = site.post(reader, "/Gbook.ashx", {"action": "list", "aid": "1"}).text
    assert "垃圾" not in listed and listed.count('class="name"') == 2


def test_moderate_comments(site, reader):
    s = site.admin()
    page = site.get(s, "/gblog/gbookadmin.aspx").text
    assert "张三 [127.0.0.1]" in page and "gbookadmin.ashx?action=yes&id=1" in page
    assert 'name="gccontent"' in site.get(s, "/gblog/gbookadmin.ashx?action=cc&id=1").text
    r = site.post(s, "/gblog/gbookadmin.ashx?action=ccsave&id=1", {"gccontent": "谢谢支持"})
    assert alert(r.text) == "回复成功!"
    assert "管理员回复；谢谢支持" in site.post(reader, "/Gbook.ashx", {"action": "list", "aid": "1"}).text
    assert alert(site.get(s, "/gblog/gbookadmin.ashx?action=yes&id=1").text) == "审核通过!"
    assert "gbookadmin.ashx?action=no&id=1" in site.get(s, "/gblog/gbookadmin.aspx").text
    assert alert(site.get(s, "/gblog/gbookadmin.ashx?action=no&id=1").text) == "已取消审核!"
    assert "gbookadmin.ashx?action=yes&id=1" in site.get(s, "/gblog/gbookadmin.aspx").text
    foreign = site.get(s, "/gblog/gbookadmin.ashx?action=del&id=2", headers={"Referer": "http://elsewhere.example/"})
    assert "无效信息" in foreign.text
    assert alert(site.get(s, "/gblog/gbookadmin.ashx?action=del&id=2").text) == "删除成功!"
    assert "李四" not in site.get(s, "/gblog/gbookadmin.aspx").text


def test_moderation_pages_by_gwtop(site, reader):
    for i in range(10):
        comment(site, reader, buser="读者%d" % i)
    s = site.admin()
    first = site.get(s, "/gblog/gbookadmin.aspx").text
    more = re.search(r'href="\?wid=(\d+)">加载更多', first)
    assert first.count('class="comment"') == 10 and more
    rest = site.get(s, "/gblog/gbookadmin.aspx?wid=" + more.group(1)).text
    assert rest.count('class="comment"') == 1 and "张三" in rest and "加载更多" not in rest


def test_comment_code_referer_and_qq_head(site, reader):
    fresh = site.browser()
    data = {"action": "addsave", "aid": "2", "buser": "赵六", "bemail": "zl@example.com", "site": "", "content": "新的",
            "txt_check": ""}
    assert site.post(fresh, "/Gbook.ashx", data).text == "验证码错误!"
    data["txt_check"] = site.captcha(fresh)
    assert "新的" in site.post(fresh, "/Gbook.ashx", data).text
    assert site.post(fresh, "/Gbook.ashx", data).text == "验证码错误!"
    assert "无效信息" in site.post(site.browser(referer=False), "/Gbook.ashx", data).text
    secure = site.browser(referer=False)
    secure.headers["Referer"] = "https://127.0.0.1/html/1/view_2.html"
    assert "安全" in comment(site, secure, aid="2", buser="钱七", content="安全")
    comment(site, reader, aid="2", qquser="王五", content="空间来的")
    listed = site.post(reader, "/Gbook.ashx", {"action": "list", "aid": "2"}).text
    assert re.findall(r'<a class="name" href="[^"]*">([^<]*)</a>', listed) == ["王五", "钱七", "赵六"]


def test_moderation_shows_markup_as_text(site, reader):
    comment(site, reader, buser="<i>小明</i>")
    s = site.admin()
    assert "&lt;i&gt;小明&lt;/i&gt; [127.0.0.1]" in site.get(s, "/gblog/gbookadmin.aspx").text
    form = site.get(s, "/gblog/gbookadmin.ashx?action=cc&id=1<b>").text
    assert 'name="gccontent"' in form and "<b>" not in form
    bare = site.browser(referer=False)
    bare.cookies.update(s.cookies)
    assert "无效信息" in site.get(bare, "/gblog/gbookadmin.ashx?action=yes&id=1").text
